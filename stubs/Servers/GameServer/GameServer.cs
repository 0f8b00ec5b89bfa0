// Stands in for the Photon game server (a LiteLobby application with the game's own operations), in process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cangkulan.Photon.Enums;
using CangkulanServer.Operations;
using ExitGames.Client.Photon;
using P = Cangkulan.Photon.Enums.ParameterCode;
using OCR = Cangkulan.Controller.NetworkPeer.OperationCodeResponse;
using Hashtable = System.Collections.Hashtable;
using ErrorCode = CangkulanServer.Operations.ErrorCode;

namespace StandInServers
{
	public partial class GameServer : ILoopbackServer
	{
		public const string LobbyName = "Cangkulan_lobby";
		public const int Seats = 4, CreateBet = 50;
		const byte OpSetProperties = 252, KeyGameId = 255, KeyProperties = 251, KeyActors = 252;

		readonly Store store;
		readonly List<Peer> peers = new List<Peer>();
		readonly List<GameRoom> rooms = new List<GameRoom>();
		readonly List<Invitation> invitations = new List<Invitation>();
		int lastActorNr;

		public GameServer(Store store)
		{
			this.store = store;
		}

		public ILoopbackConnection Accept(ILoopbackClient client)
		{
			lock (store.Lock)
			{
				var peer = new Peer { Server = this, Client = client, ActorNr = ++lastActorNr };
				peers.Add(peer);
				return peer;
			}
		}

		public class Peer : ILoopbackConnection
		{
			public GameServer Server;
			public ILoopbackClient Client;
			public User User;
			public int ActorNr;
			public bool InLobby;
			public Actor Actor;      // set while in a room
			public bool Gone;        // disconnected

			public void OnRequest(OperationRequest request)
			{
				lock (Server.store.Lock)
				{
					Server.Handle(this, request.OperationCode, request.Parameters);
					Server.store.Save();
				}
			}

			public void OnDisconnect()
			{
				lock (Server.store.Lock)
				{
					Server.Drop(this);
					Server.store.Save();
				}
			}
		}

		/// <summary>A seat holder in a room: a player (User set) or a bot.</summary>
		public class Actor
		{
			public int Nr;
			public User User;
			public Peer Peer;        // null for a bot or a player who dropped out of a running game
			public GameRoom Room;
			public string Name;
			public int Seat = -1;
			public bool Ready;
			public List<int> Boosters = new List<int>();   // CardEffects switched on for the next game
			public bool InGame;      // sent InGamePeer for the running game (after a rejoin: has the game state)
			public bool Rejoining;   // back in its running game, waiting for the game state
			public int LevelUpGems = -1;   // a finished game's profile still to send (the level-up gems), -1 none
			public bool Matched;     // put in its room by matchmaking
			public List<CangkulanServer.Game.Card> Hand = new List<CangkulanServer.Game.Card>();
			public bool IsBot { get { return User == null; } }
		}

		public class GameRoom
		{
			public string Id, Name, Password = string.Empty;
			public int MaxPlayer, Bet, LevelRequirement;
			public bool IsOpen;
			public List<Actor> Actors = new List<Actor>();   // owner first
			public Game Game;                                // the running or finished game
			public bool Playing { get { return Game != null && !Game.Over; } }
			public IEnumerable<Actor> Players { get { return Actors.Where(a => !a.IsBot); } }
		}

		class Invitation
		{
			public Peer From, To;
			public int Seat;
		}

		/// <summary>A Hashtable that enumerates in insertion order (owner first, play order).</summary>
		public class OrderedTable : Hashtable
		{
			readonly List<object> keys = new List<object>();

			public override void Add(object key, object value)
			{
				base.Add(key, value);
				keys.Add(key);
			}

			public override IDictionaryEnumerator GetEnumerator()
			{
				return new Entries(keys.Select(k => new DictionaryEntry(k, this[k])).ToList());
			}

			class Entries : IDictionaryEnumerator
			{
				readonly List<DictionaryEntry> entries;
				int index = -1;
				public Entries(List<DictionaryEntry> entries) { this.entries = entries; }
				public DictionaryEntry Entry { get { return entries[index]; } }
				public object Key { get { return Entry.Key; } }
				public object Value { get { return Entry.Value; } }
				public object Current { get { return Entry; } }
				public bool MoveNext() { return ++index < entries.Count; }
				public void Reset() { index = -1; }
			}
		}

		// ---- sending (every receiver gets its own parameter dictionary: the client removes keys)

		static Dictionary<byte, object> Params(params object[] pairs)
		{
			var d = new Dictionary<byte, object>();
			for (int i = 0; i < pairs.Length; i += 2)
				d[Convert.ToByte(pairs[i])] = pairs[i + 1];
			return d;
		}

		static void Send(Peer peer, byte code, Dictionary<byte, object> parameters, short returnCode = 0, string message = "")
		{
			if (peer == null)
				return;
			peer.Client.SendResponse(new OperationResponse { OperationCode = code, ReturnCode = returnCode, DebugMessage = message, Parameters = new Dictionary<byte, object>(parameters) });
		}

		static void Send(Peer peer, OperationCode code, Dictionary<byte, object> parameters) { Send(peer, (byte)code, parameters); }
		static void Send(Peer peer, OCR code, Dictionary<byte, object> parameters) { Send(peer, (byte)code, parameters); }

		static void Event(Peer peer, EventCode code, Dictionary<byte, object> parameters)
		{
			if (peer != null)
				peer.Client.SendEvent(new EventData { Code = (byte)code, Parameters = new Dictionary<byte, object>(parameters) });
		}

		static void ToRoom(GameRoom room, byte code, Dictionary<byte, object> parameters, Actor except = null)
		{
			foreach (var a in room.Actors.ToList())
				if (a != except)
					Send(a.Peer, code, parameters);
		}

		static void ToRoom(GameRoom room, OperationCode code, Dictionary<byte, object> parameters) { ToRoom(room, (byte)code, parameters); }
		static void ToRoom(GameRoom room, OCR code, Dictionary<byte, object> parameters) { ToRoom(room, (byte)code, parameters); }

		static void Error(Peer peer, ErrorCode error)
		{
			Send(peer, OperationCode.CantSendEmote, Params(P.ErrorCode, (int)error));
		}

		static T Get<T>(Dictionary<byte, object> parameters, object key, T otherwise = default(T))
		{
			object value;
			return parameters != null && parameters.TryGetValue(Convert.ToByte(key), out value) && value is T ? (T)value : otherwise;
		}

		static T Get<T>(Hashtable table, P key, T otherwise = default(T))
		{
			return table != null && table[(byte)key] is T ? (T)table[(byte)key] : otherwise;
		}

		// ---- requests

		void Handle(Peer peer, byte code, Dictionary<byte, object> q)
		{
			if (code == (byte)OperationCode.GetID)
			{
				GetID(peer, Get<string>(q, P.SessionID));
				return;
			}
			if (peer.User == null)
			{
				Error(peer, ErrorCode.WrongSessionID);
				return;
			}
			Actor me = peer.Actor;
			GameRoom room = me != null ? me.Room : null;
			switch (code)
			{
				case (byte)OperationCode.JoinLobby:
					JoinLobby(peer, Get<bool>(q, P.IsRequest));
					break;
				case (byte)OperationCode.JoinGame:
					Join(peer, Get<string>(q, KeyGameId), Get<Hashtable>(q, P.GameProperties), Get<int>(Get<Hashtable>(q, P.ActorProperties), P.SeatIndex, -1));
					break;
				case (byte)OperationCode.LeaveGame:
					Leave(peer);
					Send(peer, OperationCode.LeaveGame, Params());
					break;
				case (byte)OCR.GetPlayerProperties:
					if (room == null)
						break;
					if (Get<byte>(q, KeyProperties) == 1)
						Send(peer, OCR.GetPlayerProperties, Params(P.GameProperties, RoomTable(room)));
					else
					{
						Send(peer, OCR.GetPlayerProperties, Params(P.ActorProperties, ActorsTable(room)));
						if (me.Rejoining)
							Resync(me);
					}
					break;
				case OpSetProperties:
					if (room != null && me == room.Actors[0])
						SetProperties(room, me, Get<Hashtable>(q, KeyProperties));
					break;
				case (byte)OperationCode.MatchMaking:
					if (Get<bool>(q, P.IsRequest) && room == null)
						MatchMaking(peer);
					else if (!Get<bool>(q, P.IsRequest) && me != null && me.Matched && !room.Playing)
						Leave(peer);   // stopped: back out of the room matchmaking put the player in
					break;
				case (byte)OperationCode.Search:
					Search(peer, Get<string>(q, P.Password, string.Empty));
					break;
				case (byte)OperationCode.SetPlayerSeat:
					SetSeat(peer, Get<int>(q, P.SeatIndex, -1));
					break;
				case (byte)OperationCode.Ready:
					if (room == null || room.Playing || me == room.Actors[0] && Get<bool>(q, P.IsReady))
					{
						Error(peer, ErrorCode.CantSetPlayerReady);
						break;
					}
					me.Ready = Get<bool>(q, P.IsReady);
					ToRoom(room, OCR.Ready, Params(P.IsReady, me.Ready, P.ActorName, me.Name, P.Actornr, me.Nr));
					CanStart(room);
					break;
				case (byte)OperationCode.KickPlayer:
					Kick(peer, Get<int>(q, P.Actornr));
					break;
				case (byte)OperationCode.BuyBooster:
					BuyBooster(peer, Get<int>(q, P.EffectBooster));
					break;
				case (byte)OperationCode.UseBooster:
					{
						int effect = Get<int>(q, P.EffectBooster);
						bool use = Get<bool>(q, P.IsUsingBooster);
						if (room == null || room.Playing || use && !peer.User.Boosters.Contains(effect))
						{
							Error(peer, ErrorCode.CantUseBooster);
							break;
						}
						if (use)
							me.Boosters.Clear();   // one on at a time, as the client keeps them (MyData.SetUseBoosterStatus)
						me.Boosters.Remove(effect);
						if (use)
							me.Boosters.Add(effect);
						ToRoom(room, OperationCode.UseBooster, Params(P.Actornr, me.Nr, P.EffectBooster, effect, P.IsUsingBooster, use));
					}
					break;
				case (byte)OperationCode.ChangeItem:
					{
						byte type = Get<byte>(q, P.ItemType);
						int id = Get<int>(q, P.ItemID, -1);
						if (type == 0)
							peer.User.CardSleeveID = id;
						else
							peer.User.TableBackgroundID = id;
						Send(peer, OperationCode.ChangeItem, Params(P.ItemType, type, P.ItemID, id));
						SendProfile(peer, 0);   // the profile's gems first: the items' update copies them into the client's MyData
						if (room != null && me == room.Actors[0])
							SendRoomItems(room);
					}
					break;
				case (byte)OperationCode.Botype:
					peer.User.BotType = Get<int>(q, P.Botype);
					Send(peer, OperationCode.Botype, Params(P.Botype, peer.User.BotType));
					break;
				case (byte)OperationCode.Chat:
				case (byte)OperationCode.Emot:
				case (byte)OperationCode.QuickChat:
					if (room != null)
						ToRoom(room, code, Params(P.Actornr, me.Nr, P.Messages, Get<object>(q, P.Messages, string.Empty).ToString()));
					break;
				case (byte)OperationCode.GetOnlineFBFriend:
					{
						var online = new Hashtable();
						foreach (DictionaryEntry friend in Get<Hashtable>(q, P.GetFacebookFriend) ?? new Hashtable())
							if (peers.Any(p => p.User != null && p.User.FacebookId == friend.Value as string))
								online[friend.Key] = friend.Value;
						Send(peer, OperationCode.GetOnlineFBFriend, Params(P.GetFacebookFriend, online));
					}
					break;
				case (byte)OperationCode.InvitingFacebookFriend:
					Invite(peer, Get<string>(q, P.FBID), Get<int>(q, P.SeatIndex, -1));
					break;
				case (byte)OperationCode.AcceptInvitation:
				case (byte)OperationCode.DeclineInvitation:
					Answer(peer, Get<int>(q, P.InviteUserID), code == (byte)OperationCode.AcceptInvitation);
					break;
				default:
					GameRequest(peer, code, q);
					break;
			}
		}

		void GetID(Peer peer, string sessionId)
		{
			User user = sessionId == null ? null : store.FindBySession(sessionId);
			if (user == null)
			{
				Error(peer, ErrorCode.WrongSessionID);
				return;
			}
			peer.User = user;
			SendProfile(peer, 0);
		}

		/// <summary>The GetID answer: the session's profile, and the gems a level-up gave (0: none); then its sleeve and table.</summary>
		static void SendProfile(Peer peer, int levelUpGems)
		{
			User u = peer.User;
			var profile = new Hashtable
			{
				{ (byte)P.SessionID, u.SessionId }, { (byte)P.Gem, u.Gems }, { (byte)P.Level, u.Level },
				{ (byte)P.LoseCount, u.Lose }, { (byte)P.WinCount, u.Win }, { (byte)P.Exp, u.Exp },
				{ (byte)P.ActorName, u.Name ?? string.Empty }, { (byte)P.UserID, u.Id }, { (byte)P.FBID, u.FacebookId ?? string.Empty },
			};
			var answer = Params(P.ActorProperties, profile);
			if (levelUpGems != 0)
				answer[(byte)P.Gem] = levelUpGems;
			Send(peer, OperationCode.GetID, answer);
			SendItems(peer);
		}

		/// <summary>UpdateItem for the sleeve (type 0) and the table (type 1): the client's MyData copies them at each profile update.</summary>
		static void SendItems(Peer peer)
		{
			Send(peer, OperationCode.UpdateItem, Params(P.ItemType, (byte)0, P.ItemID, peer.User.CardSleeveID));
			Send(peer, OperationCode.UpdateItem, Params(P.ItemType, (byte)1, P.ItemID, peer.User.TableBackgroundID));
		}

		/// <summary>UpdateRoomSettings for the room's sleeve (type 0) and table (type 1), the owner's, to one actor or all.</summary>
		static void SendRoomItems(GameRoom room, Actor to = null)
		{
			User owner = room.Actors.Count > 0 ? room.Actors[0].User : null;
			foreach (var a in room.Actors.Where(a => to == null || a == to))
			{
				Send(a.Peer, OperationCode.UpdateRoomSettings, Params(P.ItemType, (byte)0, P.ItemID, owner != null ? owner.CardSleeveID : -1));
				Send(a.Peer, OperationCode.UpdateRoomSettings, Params(P.ItemType, (byte)1, P.ItemID, owner != null ? owner.TableBackgroundID : -1));
			}
		}

		/// <summary>A lobby join; one asking to rejoin (IsRequest) goes back into the user's running game, any other gives it up.</summary>
		void JoinLobby(Peer peer, bool rejoin)
		{
			if (Rejoin(peer, rejoin))
				return;
			if (peer.Actor != null)
				Leave(peer);
			peer.InLobby = true;
			Send(peer, OperationCode.JoinGame, Params(P.Actornr, peer.ActorNr));
			var list = new Hashtable();
			foreach (var room in rooms)
				list[room.Id] = RoomEntry(room);
			Event(peer, EventCode.RoomList, Params(P.RoomList, list));
		}

		static string[] RoomEntry(GameRoom room)
		{
			var owner = room.Actors.FirstOrDefault();
			return new[] { room.Name, room.Players.Count().ToString(), room.Password, room.Bet.ToString(), room.MaxPlayer.ToString(),
				room.Playing.ToString(), (owner != null && owner.User != null ? owner.User.BotType : 0).ToString() };
		}

		/// <summary>Tells every peer in the lobby about a changed room (0 = removed).</summary>
		void RoomChanged(GameRoom room)
		{
			if (room.Actors.Count == 0 || !room.Players.Any())
			{
				rooms.Remove(room);
				invitations.RemoveAll(i => i.From.Actor == null || i.From.Actor.Room == room);
			}
			var update = new Hashtable { { room.Id, rooms.Contains(room) ? (object)RoomEntry(room) : 0 } };
			foreach (var peer in peers.Where(p => p.InLobby))
				Event(peer, EventCode.RoomUpdateList, Params(P.RoomList, update));
		}

		static Hashtable RoomTable(GameRoom room)
		{
			return new Hashtable
			{
				{ (byte)P.GameName, room.Name }, { (byte)P.MaxPlayer, room.MaxPlayer }, { (byte)P.IsOpen, room.IsOpen },
				{ (byte)P.Bet, room.Bet }, { (byte)P.Password, room.Password },
				{ (byte)P.LevelRequirement, room.LevelRequirement },
			};
		}

		static Hashtable ActorTable(Actor a)
		{
			User u = a.User;
			return new Hashtable
			{
				{ (byte)P.Actornr, a.Nr }, { (byte)P.ActorName, a.Name }, { (byte)P.Gem, u != null ? u.Gems : 0 },
				{ (byte)P.Level, u != null ? u.Level : 1 }, { (byte)P.SeatIndex, a.Seat }, { (byte)P.UserID, u != null ? u.Id : -1 },
				{ (byte)P.FBID, u != null && u.FacebookId != null ? u.FacebookId : string.Empty }, { (byte)P.LoseCount, u != null ? u.Lose : 0 },
				{ (byte)P.Exp, u != null ? u.Exp : 0 }, { (byte)P.WinCount, u != null ? u.Win : 0 }, { (byte)P.IsReady, a.Ready },
				{ (byte)P.IsUsingBooster, a.Boosters.Count > 0 }, { (byte)P.CardSleeveID, u != null ? u.CardSleeveID : -1 },
				{ (byte)P.TableBackgroundID, u != null ? u.TableBackgroundID : -1 },
			};
		}

		static Hashtable ActorsTable(GameRoom room)
		{
			var table = new OrderedTable();
			foreach (var a in room.Actors)
				table.Add(a.Nr, ActorTable(a));
			return table;
		}

		static int[] ActorNumbers(GameRoom room)
		{
			return room.Actors.Select(a => a.Nr).ToArray();
		}

		// ---- rooms

		GameRoom FindRoom(string id)
		{
			return rooms.FirstOrDefault(r => r.Id == id);
		}

		void Join(Peer peer, string id, Hashtable properties, int seat)
		{
			if (peer.Actor != null)
				Leave(peer);
			GameRoom room = FindRoom(id);
			if (room == null)
			{
				if (string.IsNullOrEmpty(id) || Get<string>(properties, P.GameName) == null)
				{
					Send(peer, (byte)OperationCode.JoinGame, Params(), -1, "Room not found");
					return;
				}
				if (peer.User.Gems < CreateBet)
				{
					Error(peer, ErrorCode.InsufficientGem);
					return;
				}
				room = new GameRoom
				{
					Id = id, Name = Get<string>(properties, P.GameName), MaxPlayer = Get<int>(properties, P.MaxPlayer, Seats - 1),
					IsOpen = Get<bool>(properties, P.IsOpen), Bet = Get<int>(properties, P.Bet, CreateBet),
					Password = Get<string>(properties, P.Password, string.Empty), LevelRequirement = Get<int>(properties, P.LevelRequirement),
				};
				rooms.Add(room);
			}
			else if (!CanEnter(peer, room, Get<string>(properties, P.Password, string.Empty)))
				return;
			Enter(peer, room, seat);
		}

		bool CanEnter(Peer peer, GameRoom room, string password)
		{
			ErrorCode? error = null;
			if (room.Password != string.Empty && password != room.Password)
				error = ErrorCode.WrongPassword;
			else if (room.Playing)
				error = ErrorCode.AlreadyPlaying;
			else if (room.Actors.Count >= Seats)
				error = ErrorCode.ReachMaxPlayer;
			else if (peer.User.Gems < room.Bet)
				error = ErrorCode.InsufficientGem;
			if (error != null)
				Error(peer, error.Value);
			return error == null;
		}

		void Enter(Peer peer, GameRoom room, int seat)
		{
			if (seat < 0 || seat >= Seats || room.Actors.Any(a => a.Seat == seat))
				seat = Enumerable.Range(0, Seats).First(s => room.Actors.All(a => a.Seat != s));
			var actor = new Actor { Nr = peer.ActorNr, User = peer.User, Peer = peer, Room = room, Name = peer.User.Name ?? string.Empty, Seat = seat };
			room.Actors.Add(actor);
			peer.Actor = actor;
			Send(peer, OperationCode.JoinGame, Params(P.Actornr, actor.Nr));
			SendRoomItems(room, actor);
			Event(room, EventCode.Join);
			RoomChanged(room);
			CanStart(room);
		}

		static void Event(GameRoom room, EventCode code)
		{
			foreach (var a in room.Actors)
				Event(a.Peer, code, Params(P.ActornrList, ActorNumbers(room)));
		}

		/// <summary>Takes the peer's actor out of its room; the next actor becomes owner.</summary>
		void Leave(Peer peer)
		{
			Actor actor = peer.Actor;
			if (actor == null)
				return;
			GameRoom room = actor.Room;
			peer.Actor = null;
			if (room.Playing)
			{
				LeaveGame(room, actor);
				return;
			}
			SendResult(actor);
			bool owner = actor == room.Actors[0];
			room.Actors.Remove(actor);
			room.Actors.RemoveAll(a => a.IsBot);
			if (owner)
				SendRoomItems(room);
			Event(room, EventCode.Leave);
			RoomChanged(room);
			CanStart(room);
		}

		void Drop(Peer peer)
		{
			peer.Gone = true;
			Leave(peer);
			peers.Remove(peer);
			invitations.RemoveAll(i => i.From == peer || i.To == peer);
		}

		void SetProperties(GameRoom room, Actor owner, Hashtable properties)
		{
			if (properties == null)
				return;
			var changed = new Hashtable();
			foreach (DictionaryEntry e in properties)
			{
				if (e.Key is byte && (byte)e.Key == (byte)P.GameName && e.Value is string)
					room.Name = (string)e.Value;
				else if (e.Key is byte && (byte)e.Key == (byte)P.Bet && e.Value is int && (int)e.Value > 0 && room.Players.All(a => a.User.Gems >= (int)e.Value))
					room.Bet = (int)e.Value;
				else if (e.Key is byte && (byte)e.Key == (byte)P.Password && e.Value is string)
					room.Password = (string)e.Value;
				else
					continue;
				changed[e.Key] = e.Value;
			}
			foreach (var a in room.Actors.Where(a => a != owner))
				Event(a.Peer, EventCode.PropertiesChanged, Params(P.Properties, changed));
			RoomChanged(room);
		}

		/// <summary>Tells the owner whether every other seated player is ready (bots take the empty seats).</summary>
		static void CanStart(GameRoom room)
		{
			if (room.Actors.Count == 0 || room.Playing)
				return;
			Send(room.Actors[0].Peer, OCR.CanStartgame, Params(P.OpenCard, room.Players.Skip(1).All(a => a.Ready)));
		}

		void MatchMaking(Peer peer)
		{
			GameRoom room = rooms.FirstOrDefault(r => !r.Playing && r.Password == string.Empty && r.Actors.Count < Seats && r.Bet <= peer.User.Gems);
			if (room != null)
				Enter(peer, room, -1);
			else
			{
				var properties = new Hashtable { { (byte)P.GameName, peer.User.Name + "'s Room" }, { (byte)P.Bet, CreateBet } };
				Join(peer, peer.User.Name, properties, -1);
			}
			if (peer.Actor != null)
				peer.Actor.Matched = true;
		}

		void Search(Peer peer, string text)
		{
			GameRoom room = rooms.FirstOrDefault(r => r.Id == text)
				?? rooms.FirstOrDefault(r => r.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
			if (room == null)
			{
				Send(peer, OperationCode.Search, Params());
				return;
			}
			string[] entry = RoomEntry(room);
			var table = new Hashtable();
			for (int i = 0; i <= (int)RoomValue.BotType; i++)
				table[(byte)i] = entry[i];
			Send(peer, OperationCode.Search, Params(111, room.Id, P.Room, table));
		}

		void SetSeat(Peer peer, int seat)
		{
			Actor me = peer.Actor;
			if (me == null || me.Room.Playing || me.Ready || seat < 0 || seat >= Seats || me.Room.Actors.Any(a => a.Seat == seat))
			{
				Error(peer, ErrorCode.CantMoveSeat);
				return;
			}
			me.Seat = seat;
			ToRoom(me.Room, OperationCode.SetPlayerSeat, Params(P.Actornr, me.Nr, P.SeatIndex, seat));
		}

		void Kick(Peer peer, int actorNr)
		{
			Actor me = peer.Actor;
			Actor target = me == null ? null : me.Room.Actors.FirstOrDefault(a => a.Nr == actorNr);
			if (target == null || target == me || me != me.Room.Actors[0] || me.Room.Playing)
			{
				Error(peer, ErrorCode.CantKickPlayer);
				return;
			}
			Peer kicked = target.Peer;
			Leave(kicked);
			Send(kicked, OperationCode.KickPlayer, Params());
		}

		void BuyBooster(Peer peer, int effect)
		{
			User u = peer.User;
			int price = effect >= 1 && effect <= 4 ? LansaRen.Cangkulan.Model.PriceManager.BoosterPrice[effect - 1] : 0;
			if (price == 0 || u.Boosters.Contains(effect) || u.Gems < price)
				Error(peer, price != 0 && u.Gems < price ? ErrorCode.InsufficientGem : ErrorCode.CantBuyBooster);
			else
			{
				u.Gems -= price;
				u.Boosters.Add(effect);
			}
			SendBoosters(peer);
			SendProfile(peer, 0);   // the client marks a booster bought before the answer: both set its gems and boosters right
		}

		static void SendBoosters(Peer peer)
		{
			var cards = new Hashtable();
			foreach (int effect in peer.User.Boosters)
				cards[BoosterIndex(0, effect)] = effect;
			Send(peer, OperationCode.BuyBooster, Params(P.OpenCardList, cards));
		}

		/// <summary>Card index of a booster: past the 52 regular cards, one per seat and effect.</summary>
		public static int BoosterIndex(int seat, int effect)
		{
			return 52 + seat * 4 + effect - 1;
		}

		// ---- invitations

		void Invite(Peer peer, string facebookId, int seat)
		{
			Peer friend = peers.FirstOrDefault(p => p != peer && p.User != null && p.User.FacebookId == facebookId);
			if (friend == null)
			{
				Error(peer, ErrorCode.PlayerNotOnline);
				return;
			}
			if (friend.Actor != null && friend.Actor.Room.Playing)
			{
				Error(peer, ErrorCode.PlayerAlreadyPlayingGame);
				return;
			}
			GameRoom room = peer.Actor != null ? peer.Actor.Room : null;
			invitations.RemoveAll(i => i.From == peer && i.To == friend);
			invitations.Add(new Invitation { From = peer, To = friend, Seat = seat });
			Send(friend, OperationCode.InvitingFacebookFriend, Params(P.InviteBy, peer.User.Name, P.RoomNumber, room != null ? room.Id : peer.User.Name,
				P.SeatIndex, seat, P.GameName, room != null ? room.Name : peer.User.Name + "'s Room", P.InviteUserID, peer.User.Id));
		}

		void Answer(Peer peer, int inviterId, bool accept)
		{
			Invitation invitation = invitations.FirstOrDefault(i => i.To == peer && i.From.User.Id == inviterId);
			if (invitation == null)
			{
				Error(peer, ErrorCode.PlayerNotFound);
				return;
			}
			invitations.Remove(invitation);
			Peer inviter = invitation.From;
			if (!accept)
			{
				Send(inviter, OperationCode.DeclineInvitation, Params());
				return;
			}
			if (inviter.Actor == null)
				Join(inviter, inviter.User.Name, new Hashtable { { (byte)P.GameName, inviter.User.Name + "'s Room" }, { (byte)P.Bet, CreateBet } }, -1);
			GameRoom room = inviter.Actor != null ? inviter.Actor.Room : null;
			if (room == null)
			{
				Error(peer, ErrorCode.PlayerNotFound);
				return;
			}
			if (peer.Actor != null)
				Leave(peer);
			if (!CanEnter(peer, room, room.Password))
				return;
			Send(inviter, OperationCode.AcceptInvitation, Params());
			Enter(peer, room, invitation.Seat);
		}
	}
}
