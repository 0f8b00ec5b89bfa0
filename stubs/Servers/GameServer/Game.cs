// Stands in for the game server's card game (deal, turns, boosters, rounds, result).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cangkulan.Photon.Enums;
using ExitGames.Client.Photon;
using Cangkulan.Controller;
using Card = CangkulanServer.Game.Card;
using P = Cangkulan.Photon.Enums.ParameterCode;
using OCR = Cangkulan.Controller.NetworkPeer.OperationCodeResponse;
using Hashtable = System.Collections.Hashtable;
using ErrorCode = CangkulanServer.Operations.ErrorCode;

namespace StandInServers
{
	public partial class GameServer
	{
		public const int HandSize = 7, WinExp = 20, LoseExp = 10, LevelUpGems = 100;
		public const float TurnTime = 25, ResyncDelay = 1;   // the client's 20 s turn display and its animations; a rejoiner's state load
		const int FromPlayer = 0, FromDeck = 1, FromTable = 2;   // NetworkController.RecieveCardFrom

		public class Game
		{
			public bool Over, Dealt;
			public GameRoom Room;
			public string Scene;
			public int BotType;                      // the owner's BotType: random, high or low card
			public List<Actor> Seats;                // the four seats in seat order (turn order)
			public List<Card> Deck = new List<Card>();
			public List<Card> Table = new List<Card>();   // play order; in round 0 the deck's open card comes first
			public Card.CardType Lead;
			public int Turn, Played, Laps = 1, Round;     // Turn: index into Seats; a lap is one play per seat
			public Actor LastEnded;                  // whose turn ended last
			public float Deadline;                   // when the current player's turn runs out (simulated time)
			public List<KeyValuePair<Actor, float>> Resyncs = new List<KeyValuePair<Actor, float>>();   // rejoiners waiting for their last turn end
			public Card Choosing;                    // a booster led on an empty table, waiting for its type
			public bool Exchanging;                  // an exchange booster waiting for its target
			public readonly Random Random = new Random(UnityEngine.Random.Range(0, int.MaxValue));   // Engine.Seed fixes the deal
			public Actor Current { get { return Seats[Turn]; } }
		}

		/// <summary>A seat the server plays at once: a bot or a player who left on purpose (a dropped player's turns run out).</summary>
		static bool Auto(Actor a)
		{
			return a.User == null || a.User.InGame != a.Room.Game;
		}

		/// <summary>The game's clock on the engine's simulated time: a turn that runs out is played for its player; rejoiners get their last turn end.</summary>
		void Watch(Game g)
		{
			UnityEngine.StandIn.Engine.NextFrame(() =>
			{
				lock (store.Lock)
				{
					if (g.Over || g.Room.Game != g)
						return;
					float now = UnityEngine.Time.time;
					foreach (var r in g.Resyncs.Where(r => r.Value <= now).ToList())
					{
						g.Resyncs.Remove(r);
						Send(r.Key.Peer, OCR.TurnActor, Params(P.Actornr, (g.LastEnded ?? g.Current).Nr, P.FromJoker, false));
						Send(r.Key.Peer, OCR.TurnActor, Params(P.Actornr, g.Current.Nr, P.FromJoker, true));
					}
					if (now >= g.Deadline)
					{
						BotStep(g);
						RunBots(g);
						store.Save();
					}
					Watch(g);
				}
			});
		}

		void GameRequest(Peer peer, byte code, Dictionary<byte, object> q)
		{
			Actor me = peer.Actor;
			Game g = me != null ? me.Room.Game : null;
			switch (code)
			{
				case (byte)OperationCode.StartGame:
					StartGame(peer, Get<string>(q, P.Name, "MultiPlayer"));
					return;
				case (byte)OperationCode.RestartGame:
					Restart(peer);
					return;
				case (byte)OperationCode.InGamePeer:
					if (g == null || g.Over || me.InGame)
						return;
					if (me.Rejoining)
						Event(peer, EventCode.Join, Params(P.ActornrList, ActorNumbers(me.Room)));
					else
					{
						me.InGame = true;
						TryDeal(g);
					}
					return;
				case (byte)OperationCode.SendCard:
				case (byte)OperationCode.Cangkul:
				case (byte)OperationCode.ExchangeCard:
					break;
				default:
					return;
			}
			if (g == null || g.Over || !g.Dealt)
			{
				Error(peer, ErrorCode.NotInGame);
				return;
			}
			if (g.Current != me || g.Exchanging != (code == (byte)OperationCode.ExchangeCard) || g.Choosing != null && code != (byte)OperationCode.SendCard)
			{
				Error(peer, ErrorCode.NotYourTurn);
				return;
			}
			if (code == (byte)OperationCode.SendCard)
			{
				int index = Get<int>(q, P.CardIndex, -1);
				Card card = me.Hand.FirstOrDefault(c => c.CardIndex == index);
				if (g.Choosing != null)
				{
					// the type chosen for a booster arrives as the ace of that type
					Card.CardType type = new Card(index).Type;
					if (type == Card.CardType.None)
					{
						Error(peer, ErrorCode.WrongCardType);
						return;
					}
					Choose(g, type);
				}
				else if (card == null)
				{
					Error(peer, ErrorCode.DontHaveCard);
					return;
				}
				else if (!Legal(g, card))
				{
					Error(peer, ErrorCode.WrongCardType);
					return;
				}
				else
					Put(g, card);
			}
			else if (code == (byte)OperationCode.Cangkul)
			{
				if (me.Hand.Any(c => Legal(g, c)))
				{
					Error(peer, ErrorCode.CardError);
					return;
				}
				Draw(g);
			}
			else
			{
				Actor target = g.Seats.FirstOrDefault(a => a.Nr == Get<int>(q, P.Actornr) && a != me);
				if (target == null)
				{
					Error(peer, ErrorCode.PlayerNotFound);
					return;
				}
				Swap(g, target);
			}
			RunBots(g);
		}

		// ---- start, deal

		void StartGame(Peer peer, string scene)
		{
			Actor me = peer.Actor;
			GameRoom room = me != null ? me.Room : null;
			if (room == null || me != room.Actors[0] || room.Playing || room.Players.Skip(1).Any(a => !a.Ready))
			{
				Error(peer, ErrorCode.CantSetPlayerReady);
				return;
			}
			if (room.Players.Any(a => a.User.Gems < room.Bet))
			{
				Error(peer, ErrorCode.InsufficientGem);
				return;
			}
			for (int seat = 0; seat < Seats; seat++)
				if (room.Actors.All(a => a.Seat != seat))
					room.Actors.Add(new Actor { Nr = ++lastActorNr, Room = room, Seat = seat, Name = "Bot " + (seat + 1) });
			var g = new Game { Room = room, Scene = scene, BotType = me.User.BotType, Seats = room.Actors.OrderBy(a => a.Seat).ToList() };
			room.Game = g;
			foreach (var a in room.Actors)
			{
				a.InGame = a.Rejoining = false;
				a.Hand.Clear();
				if (a.User != null)
					a.User.InGame = g;
			}
			Event(room, EventCode.Join);
			RoomChanged(room);
			ToRoom(room, OCR.StartGame, Params(P.Name, scene));
		}

		/// <summary>Deals once every connected player has loaded the game scene.</summary>
		void TryDeal(Game g)
		{
			if (g.Dealt || g.Seats.Any(a => a.Peer != null && !a.InGame))
				return;
			g.Dealt = true;
			for (int i = 0; i < 52; i++)
				g.Deck.Add(new Card(i));
			for (int i = g.Deck.Count - 1; i > 0; i--)
			{
				int j = g.Random.Next(i + 1);
				Card c = g.Deck[i];
				g.Deck[i] = g.Deck[j];
				g.Deck[j] = c;
			}
			foreach (var a in g.Seats)
			{
				a.Hand.AddRange(g.Deck.Take(HandSize));
				g.Deck.RemoveRange(0, HandSize);
				foreach (int effect in a.Boosters)
					if (a.User != null && a.User.Boosters.Remove(effect))
					{
						var booster = new Card(BoosterIndex(a.Seat, effect));
						booster.SetEffect((Card.CardEffect)effect);
						a.Hand.Add(booster);
					}
				a.Boosters.Clear();
			}
			Card open = g.Deck.First(c => c.Number <= Card.CardNumber.Ten);
			g.Deck.Remove(open);
			g.Table.Add(open);
			g.Lead = open.Type;
			g.Turn = g.Seats.IndexOf(g.Room.Actors[0]);
			foreach (var a in g.Seats)
				SendHand(g, a, FromPlayer);
			ToGame(g, OCR.DeckCardCountResult, Params(P.DeckCount, g.Deck.Count));
			ToGame(g, OperationCode.CurrentRound, Params(P.Round, g.Round));
			ToGame(g, OCR.OpenCard, TableParams(g));
			StartTurn(g);
			RunBots(g);
			Watch(g);
		}

		// ---- sending to the seats in the game

		static void ToGame(Game g, byte code, Dictionary<byte, object> parameters)
		{
			foreach (var a in g.Seats)
				if (a.Peer != null && a.InGame)
					Send(a.Peer, code, parameters);
		}

		static void ToGame(Game g, OCR code, Dictionary<byte, object> parameters) { ToGame(g, (byte)code, parameters); }
		static void ToGame(Game g, OperationCode code, Dictionary<byte, object> parameters) { ToGame(g, (byte)code, parameters); }

		/// <summary>The seat's hand to its player, its size to the others.</summary>
		static void SendHand(Game g, Actor who, int from)
		{
			foreach (var a in g.Seats)
				if (a.Peer != null && a.InGame)
					SendHand(a, who, from);
		}

		static void SendHand(Actor to, Actor who, int from)
		{
			if (to != who)
			{
				Send(to.Peer, OCR.OtherPlayerCard, Params(P.DeckCount, who.Hand.Count, P.Actornr, who.Nr, P.From, from));
				return;
			}
			var cards = new Hashtable();
			foreach (var c in who.Hand)
				cards[(byte)c.CardIndex] = (int)c.Effect;
			Send(to.Peer, OCR.PreLoadedCard, Params(P.From, from, P.CardList, cards));
		}

		static Dictionary<byte, object> TableParams(Game g)
		{
			var table = new OrderedTable();
			for (int i = 0; i < g.Table.Count; i++)
			{
				Card c = g.Table[i];
				table.Add(i, new Hashtable
				{
					{ (byte)P.CardNumber, c.CardIndex }, { (byte)P.Actornr, c.ActorNumber }, { (byte)P.OriginCardJoker, c.Effect != Card.CardEffect.None },
					{ (byte)P.OriginCardType, (int)c.OriginalType }, { (byte)P.EffectCardNumber, (int)c.Effect }, { (byte)P.CardType, (int)c.Type },
				});
			}
			return Params(P.OpenCardList, table);
		}

		static void SendTurn(Game g, bool start)
		{
			if (!start)
				g.LastEnded = g.Current;
			else
				g.Deadline = UnityEngine.Time.time + TurnTime;
			ToGame(g, OCR.TurnActor, Params(P.Actornr, g.Current.Nr, P.FromJoker, start));
		}

		// ---- play

		static bool Legal(Game g, Card c)
		{
			return g.Table.Count == 0 || c.Effect != Card.CardEffect.None || c.Type == g.Lead;
		}

		void Put(Game g, Card card)
		{
			Actor me = g.Current;
			me.Hand.Remove(card);
			card.ActorNumber = me.Nr;
			bool booster = card.Effect != Card.CardEffect.None;
			if (g.Table.Count == 0)
				g.Lead = card.Type;
			else if (booster)
				card.Type = g.Lead;
			g.Table.Add(card);
			SendHand(g, me, FromPlayer);
			ToGame(g, OCR.OpenCard, TableParams(g));
			if (me.Hand.Count == 0)
				Finish(g, me);
			else if (booster && g.Table.Count == 1)
			{
				g.Choosing = card;
				if (!Auto(me))
					Send(me.Peer, OperationCode.Joker, Params());
			}
			else if (booster)
				Effect(g, card);
			else
				EndTurn(g);
		}

		void Choose(Game g, Card.CardType type)
		{
			Card card = g.Choosing;
			g.Choosing = null;
			card.Type = g.Lead = type;
			ToGame(g, OCR.OpenCard, TableParams(g));
			Effect(g, card);
		}

		void Effect(Game g, Card card)
		{
			if (card.Effect == Card.CardEffect.DoubleRound)
				g.Laps++;
			else if (card.Effect == Card.CardEffect.ExchangeCard)
			{
				g.Exchanging = true;
				ToGame(g, OperationCode.ExchangeCard, Params());
				return;
			}
			else if (card.Effect == Card.CardEffect.BalanceCard)
				Balance(g);
			EndTurn(g);
		}

		/// <summary>The current seat and the target swap hands.</summary>
		void Swap(Game g, Actor target)
		{
			Actor me = g.Current;
			g.Exchanging = false;
			List<Card> hand = me.Hand;
			me.Hand = target.Hand;
			target.Hand = hand;
			SendHand(g, me, FromPlayer);
			SendHand(g, target, FromPlayer);
			ToGame(g, OperationCode.ExchangeCardWithActorNumber, Params(P.Actornr, me.Nr, P.TargetActorNumber, target.Nr));
			EndTurn(g);
		}

		/// <summary>All hands are pooled, shuffled and dealt again from the next seat on.</summary>
		static void Balance(Game g)
		{
			List<Card> pool = g.Seats.SelectMany(a => a.Hand).OrderBy(c => g.Random.Next()).ToList();
			foreach (var a in g.Seats)
				a.Hand.Clear();
			for (int i = 0; i < pool.Count; i++)
				g.Seats[(g.Turn + 1 + i) % Seats].Hand.Add(pool[i]);
			foreach (var a in g.Seats)
				SendHand(g, a, FromPlayer);
		}

		/// <summary>Cangkul: deck cards until one can be played (one hand update); with the deck empty and nothing to play, the seat takes the table.</summary>
		void Draw(Game g)
		{
			Actor me = g.Current;
			if (g.Deck.Count > 0)
			{
				while (g.Deck.Count > 0 && !me.Hand.Any(c => Legal(g, c)))
				{
					me.Hand.Add(g.Deck[0]);
					g.Deck.RemoveAt(0);
				}
				SendHand(g, me, FromDeck);
			}
			if (!me.Hand.Any(c => Legal(g, c)))
				TakeTable(g);
		}

		void TakeTable(Game g)
		{
			Actor me = g.Current;
			foreach (var c in g.Table)
				c.Type = c.OriginalType;
			Actor winner = g.Table.Any(c => c.ActorNumber != 0) ? RoundWinner(g) : me;   // the highest card played leads next (the single-player rule)
			me.Hand.AddRange(g.Table);
			g.Table.Clear();
			SendHand(g, me, FromTable);
			EndRound(g, winner, true);
		}

		void EndTurn(Game g)
		{
			SendTurn(g, false);
			if (++g.Played >= Seats * g.Laps)
			{
				EndRound(g, RoundWinner(g), false);
				return;
			}
			g.Turn = (g.Turn + 1) % Seats;
			StartTurn(g);
		}

		void StartTurn(Game g)
		{
			SendTurn(g, true);
			if (g.Deck.Count == 0 && !g.Current.Hand.Any(c => Legal(g, c)))
				TakeTable(g);
		}

		/// <summary>The highest played card of the lead suit wins; a wild beats all; else the round's first player.</summary>
		static Actor RoundWinner(Game g)
		{
			Card best = null;
			int bestRank = -1;
			foreach (var c in g.Table.Where(c => c.ActorNumber != 0))
			{
				int rank = c.Effect == Card.CardEffect.WildCard ? 100 : c.Effect == Card.CardEffect.None && c.Type == g.Lead ? (int)c.Number : -1;
				if (best == null || rank > bestRank)
				{
					best = c;
					bestRank = rank;
				}
			}
			return g.Seats.First(a => a.Nr == best.ActorNumber);
		}

		void EndRound(Game g, Actor winner, bool taken)
		{
			ToGame(g, OperationCode.Popup, Params(P.PopupType, (int)PopupType.PopupInfo, P.PopupMessage, (int)Popup.WinRound,
				P.ActorProperties, new Hashtable { { (byte)P.Actornr, winner.Nr } }));
			if (taken)
				SendTurn(g, false);
			g.Table.Clear();
			g.Played = 0;
			g.Laps = 1;
			g.Round++;
			ToGame(g, OCR.OpenCard, TableParams(g));
			g.Turn = g.Seats.IndexOf(winner);
			StartTurn(g);
		}

		// ---- bots

		/// <summary>Plays the server's seats until a connected player's turn or the game's end.</summary>
		void RunBots(Game g)
		{
			// only seats the server plays itself: the cap ends a game nobody is left to watch if it would never end
			for (int steps = 0; g.Dealt && !g.Over && Auto(g.Current); steps++)
			{
				if (steps > 5000)
					Finish(g, g.Seats.OrderBy(a => a.Hand.Count).First());
				else
					BotStep(g);
			}
		}

		void BotStep(Game g)
		{
			Actor me = g.Current;
			if (g.Choosing != null)
			{
				Card suit = me.Hand.FirstOrDefault(c => c.Effect == Card.CardEffect.None);
				Choose(g, suit != null ? suit.Type : Card.CardType.Diamond);
				return;
			}
			if (g.Exchanging)
			{
				Swap(g, g.Seats.Where(a => a != me).OrderBy(a => a.Hand.Count).First());
				return;
			}
			List<Card> legal = me.Hand.Where(c => Legal(g, c)).ToList();
			List<Card> normal = legal.Where(c => c.Effect == Card.CardEffect.None).ToList();
			if (normal.Count > 0)
			{
				int type = me.User != null ? me.User.BotType : g.BotType;   // a player's own auto-play setting
				if (type == (int)BotType.TakeHighCard)
					Put(g, normal.OrderByDescending(c => c.Number).First());
				else if (type == (int)BotType.TakeLowCard)
					Put(g, normal.OrderBy(c => c.Number).First());
				else
					Put(g, normal[g.Random.Next(normal.Count)]);
			}
			else if (legal.Count > 0)
				Put(g, legal[0]);
			else
				Draw(g);
		}

		// ---- end

		void Finish(Game g, Actor winner)
		{
			g.Over = true;
			GameRoom room = g.Room;
			var actors = new OrderedTable();
			var levelUps = new Dictionary<Actor, int>();
			foreach (var a in g.Seats)
			{
				User u = a.User;
				int exp = 0, gain = 0, loss = 0;
				if (u != null)
				{
					exp = a == winner ? WinExp : LoseExp;
					if (a == winner)
					{
						gain = room.Bet;
						u.Win++;
						u.WinStreak++;
					}
					else
					{
						loss = Math.Min(room.Bet, u.Gems);
						u.Lose++;
						u.WinStreak = 0;
					}
					u.Gems += gain - loss;
					u.Exp += exp;
					levelUps[a] = LevelUp(u);
				}
				actors.Add(a.Nr, new Hashtable
				{
					{ (byte)P.ActorName, a.Name }, { (byte)P.FBID, u != null && u.FacebookId != null ? u.FacebookId : string.Empty },
					{ (byte)P.GetExp, exp }, { (byte)P.GetGem, gain }, { (byte)P.GetGemBonus, 0 }, { (byte)P.LoseGem, loss }, { (byte)P.LoseGemPenalty, 0 },
				});
			}
			var result = new Hashtable
			{
				{ (byte)P.WinnerActor, winner.Nr }, { (byte)P.TeamWinStrike, winner.User != null ? winner.User.WinStreak : 0 }, { (byte)P.Actors, actors },
			};
			ToGame(g, OCR.GameHasFinish, Params(P.Result, result));
			foreach (var a in g.Seats.Where(a => a.Peer != null && !a.InGame))
			{
				// a rejoiner still without the game state hears it is over and is out of the room: its ConfirmGameIsDone may go to MainMenu without a word
				Error(a.Peer, ErrorCode.ClientTimeout);
				a.User.InGame = null;
				a.Peer.Actor = null;
				a.Peer = null;
			}
			foreach (var a in g.Seats.Where(a => a.Peer == null && a.User != null))
			{
				Peer online = peers.FirstOrDefault(p => p.User == a.User && p.Actor == null);   // left on purpose or rejoining, still online: its new profile
				if (online != null)
					SendProfile(online, levelUps[a]);
			}
			foreach (var a in g.Seats.Where(a => a.Peer != null))
			{
				a.LevelUpGems = levelUps[a];   // the new profile goes when the player leaves the result (the client adds the result itself first)
				SendBoosters(a.Peer);
				a.User.InGame = null;
			}
			// back to the room: bots and players who left go (those keep the mark: told at their next rejoin), nobody is ready;
			// each player hears of it when it leaves the result (before, the client still shows the game and adds the result itself)
			bool ownerLeft = room.Actors[0].Peer == null;
			room.Actors.RemoveAll(a => a.Peer == null);
			foreach (var a in room.Actors)
			{
				a.Ready = a.InGame = a.Rejoining = false;
				a.Hand.Clear();
			}
			if (ownerLeft)
				SendRoomItems(room);
			RoomChanged(room);
		}

		/// <summary>Levels gained by the exp (the client's MyData.MaxExp thresholds); returns the gems they gave.</summary>
		static int LevelUp(User u)
		{
			int gems = 0;
			while (u.Exp >= MaxExp(u.Level))
			{
				u.Level++;
				gems += LevelUpGems;
			}
			u.Gems += gems;
			return gems;
		}

		static int MaxExp(int level)
		{
			int exp = 0;
			for (int n = 1; n <= level; n++)
				exp += 9 * n + 30 + 20 / n;
			return exp;
		}

		void Restart(Peer peer)
		{
			Actor me = peer.Actor;
			GameRoom room = me != null ? me.Room : null;
			if (room == null || room.Playing)
			{
				Error(peer, ErrorCode.NotInGame);
				return;
			}
			if (peer.User.Gems < room.Bet)
			{
				Error(peer, ErrorCode.InsufficientGem);
				return;
			}
			SendResult(me);
			Send(peer, OperationCode.RestartGame, Params());
			Event(peer, EventCode.Leave, Params(P.ActornrList, ActorNumbers(room)));
			CanStart(room);
		}

		/// <summary>The profile after a finished game, once the player leaves its result.</summary>
		static void SendResult(Actor me)
		{
			if (me.LevelUpGems >= 0)
				SendProfile(me.Peer, me.LevelUpGems);
			me.LevelUpGems = -1;
		}

		// ---- leaving and rejoining

		/// <summary>The seat of a player leaving a running game is played by the server from now on.</summary>
		void LeaveGame(GameRoom room, Actor actor)
		{
			Game g = room.Game;
			if (!actor.Peer.Gone)
				actor.User.InGame = null;   // left on purpose: no rejoin
			actor.Peer = null;
			actor.InGame = actor.Rejoining = false;
			if (g.Dealt)
				RunBots(g);
			else
				TryDeal(g);
		}

		/// <summary>
		/// A lobby join asking to rejoin (IsRequest) puts a user whose game still runs back into its seat (then InGamePeer,
		/// Join event, the actor properties and the game state follow); a game that ended meanwhile is reported as over.
		/// Any other lobby join gives the running game up (CancelRejoin): the server plays the seat from now on.
		/// </summary>
		bool Rejoin(Peer peer, bool rejoin)
		{
			Game g = peer.User.InGame;
			Actor actor = g == null ? null : g.Seats.FirstOrDefault(a => a.User == peer.User && a.Peer == null);
			if (actor == null)
				return false;
			if (g.Over || !rejoin)
			{
				peer.User.InGame = null;
				if (!rejoin)
					RunBots(g);
				else
					Error(peer, ErrorCode.ClientTimeout);
				return false;
			}
			if (peer.Actor != null)
				Leave(peer);
			actor.Peer = peer;
			actor.Rejoining = true;
			peer.Actor = actor;
			peer.InLobby = false;
			Send(peer, OperationCode.JoinGame, Params(P.Actornr, actor.Nr));
			Send(peer, OCR.StartGame, Params(P.Name, g.Scene));
			return true;
		}

		/// <summary>After the rejoining client has the actor list: its hand, the others' sizes, deck, round, table, last turn.</summary>
		void Resync(Actor me)
		{
			Game g = me.Room.Game;
			me.Rejoining = false;
			me.InGame = true;
			if (!g.Dealt)
			{
				TryDeal(g);
				return;
			}
			foreach (var a in g.Seats.OrderBy(a => a != me))
				SendHand(me, a, FromPlayer);
			Send(me.Peer, OCR.DeckCardCountResult, Params(P.DeckCount, g.Deck.Count));
			Send(me.Peer, OperationCode.CurrentRound, Params(P.Round, g.Round));
			Send(me.Peer, OCR.OpenCard, TableParams(g));
			// the client rebuilds its table on a turn end that comes after it has taken in this state
			g.Resyncs.Add(new KeyValuePair<Actor, float>(me, UnityEngine.Time.time + ResyncDelay));
		}
	}
}
