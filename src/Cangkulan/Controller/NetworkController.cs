/*
 * Runs the client side of a networked card game over a Photon peer. One MonoBehaviour instance
 * sends requests to the server and turns the server's replies and events back into local state and
 * UnityAction callbacks for the UI. Outgoing calls for connecting, lobby and room joins,
 * matchmaking, seats, chat, cards, boosters, items and invitations build byte-keyed dictionaries
 * or hashtables and pass them to the NetworkPeer. Incoming traffic reaches three listeners wired
 * in Awake (OnStatusChanged, OnEvent and OnOperationResponse), which dispatch by code to the
 * Handle methods while Update pumps the peer each frame. The NetworkState property tracks the
 * connect, lobby and game flow and keeps the previous state for rolling back after errors.
 * CurrentRoomProperties with its Actors list, RoomList and MyActor are shared by every handler,
 * and the room owner is taken to be the first entry in Actors.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using CangkulanServer.Game;
using Assets.Scripts.Connectors.Operations;
using EventData = ExitGames.Client.Photon.EventData;
using Hashtable = System.Collections.Hashtable;

namespace Cangkulan.Controller
{
    
	/// <summary>
	/// Other scripts reach the controller through Instance and subscribe to its public UnityAction
	/// fields. Every event is invoked only after a null check, so an event nobody has subscribed to
	/// is skipped without error.
	/// </summary>
	public class NetworkController : MonoBehaviour 
	{
        /// <summary>
        /// Used twice: as the second argument of the peer's Connect call, and as the stem of
        /// LobbyName, which appends "_lobby" to give "Cangkulan_lobby".
        /// </summary>
        private const string _lobbyName = "Cangkulan";

		/// <summary>
		/// Lifecycle of the client. A typical run is Uninitialized, Connecting, Connected (set by
		/// the connect status), JoinLobby, OnLobby, then JoinGame or Matchmaking, OnGame, and
		/// LeaveGame back to OnLobby. Many request methods check this value first and refuse to
		/// send from the wrong state.
		/// </summary>
		public enum NetworkState
		{
			Uninitialized,
			Connecting,
			Connected,
			Disconnecting,
			Disconnected,
			JoinLobby,
			OnLobby,
			LeaveLobby,
            JoinGame,
            OnGame,
			LeaveGame,
            Matchmaking,
		}

        /// <summary>
        /// Server replies carry the source as an integer that is cast straight to this enum, so the
        /// order has to match the server's numbering: Player is 0, Deck is 1, OpenCard is 2.
        /// </summary>
        public enum RecieveCardFrom
        {
            Player,
            Deck,
            OpenCard,
        }

        /// <summary>
        /// Set true once the game scene named by _sceneName has loaded and set false when the
        /// server reports a restart. While it is true, OnApplicationQuit skips the disconnect.
        /// </summary>
        public bool IsPlaying = false;

        /// <summary>
        /// Read only in Awake. When it is set, the surviving controller is moved out of the scene
        /// so it persists across scene loads, which StartGame depends on, because that reply loads
        /// a new level.
        /// </summary>
        public bool DontDestroy = false;
        /// <summary>
        /// Holds the first controller that ran Awake. Any later controller destroys its own
        /// GameObject, so Instance keeps pointing at the original.
        /// </summary>
        private static NetworkController _instance;
        public static NetworkController Instance { get { return _instance; } }

        /// <summary>
        /// The value of _state just before the most recent assignment through State.
        /// OnOperationResponse restores it when a request fails outside the lobby and outside a
        /// game.
        /// </summary>
        private NetworkState _currentState = NetworkState.Uninitialized;

        #region Events
        //State of network
        public UnityAction<NetworkState> OnStateChanged;

        //Card
        public UnityAction<Card[], RecieveCardFrom> OnCardUpdated;

        //Actor
        public UnityAction<ActorProperties, int, RecieveCardFrom> OnOtherCardUpdated;
        //Open Deck Card
        public UnityAction<Card[]> OnOpenCardUpdated;

        //Room
        public UnityAction<ActorProperties[], MyActorProperties> PlayerOnGameRoom;
        /// <summary>
        /// Raised both after a full game-properties reply in HandleGetPlayerProperties and after a
        /// PropertiesChanged event updates single fields. Either way the listener receives the
        /// current CurrentRoomProperties object.
        /// </summary>
        public UnityAction<RoomProperties> OnPropertiesUpdated;
        public UnityAction<ActorProperties, bool> OnReadyChanged;
        public UnityAction<bool> OnCanStartGameChanged;
        /// <summary>
        /// The int is a position in CurrentRoomProperties.Actors, not an actor number, and the bool
        /// reports whether the turn came from a joker.
        /// </summary>
        public UnityAction<int, bool> OnTurnChanged;
        public UnityAction<ActorProperties, PopupType, Popup> OnPopupCalled;
        /// <summary>
        /// Receives the server's DebugMessage together with any popup type other than PopupInfo.
        /// </summary>
        public UnityAction<string, PopupType> OnPopupError;
        public UnityAction<int> OnDeckUpdated;
        public UnityAction<int, string> OnChatUpdated;
        /// <summary>
        /// Always receives a fresh array copied from RoomList, whether the list was rebuilt in full
        /// or patched by an update event.
        /// </summary>
        public UnityAction<Room[]> OnRoomListUpdated;
        /// <summary>
        /// Raised from HandleGetPlayerProperties only when Actors[0] has a different actor number
        /// from the cached currentRoomOwner.
        /// </summary>
        public UnityAction<ActorProperties> OnRoomOwnerChanged;
        public UnityAction<string> OnErrorPopup;
        public UnityAction<int, EmotCode> OnEmoticonUpdated;
        public UnityAction<int, QuickChatCode> OnQuickChatUpdated;
        public UnityAction<Room> OnSearchFound;
        public UnityAction<ActorProperties> OnOtherActorUpdated;
        public UnityAction OnExchangeCard;
        public UnityAction OnJokerChooseType;

        //Game Result
        public UnityAction<GameResult> OnGameResultUpdated;

        //Booster
        public UnityAction<ActorProperties, Card.CardEffect, bool> OnBoosterUse;
        /// <summary>
        /// Receives the two actors found by GetActor for an exchange. Either argument is null if
        /// its actor number is not in the room list.
        /// </summary>
        public UnityAction<ActorProperties, ActorProperties> OnExchangeCardEvent;

        //Invite
        public UnityAction<InvitationRequest> OnInvited;
        public UnityAction OnInvitationAccepted;
        public UnityAction OnInvitationDeclined;

        //Restart
        public UnityAction OnGameServerRestarted;

        //Facebook Friend Online
        public UnityAction<string[]> OnGetFacebookFriendOnline;

        //Item
        public UnityAction<int, ItemType> OnItemUse;
        /// <summary>
        /// Reports an item setting applied to the current room. OnItemUse, by contrast, answers
        /// this client's own ChangeItem request.
        /// </summary>
        public UnityAction<int, ItemType> OnCurrentRoomItem;

        //Round
        public UnityAction<int> OnCurrentRound;
        /// <summary>
        /// Receives the bot type cast from the integer in the Botype reply.
        /// </summary>
        public UnityAction<BotType> OnBotTypeChanged;

        //Unable to join room
        public UnityAction OnCantJoinRoom;
        #endregion

        #region Info
        [Space(1)]
        [Header("Network Info")]

        [SerializeField]
        private NetworkState _state;
        /// <summary>
        /// IPAddress and Port are joined with a colon by _connection to form the address string
        /// passed to the peer's Connect.
        /// </summary>
        public string IPAddress;
        public int Port;

        /// <summary>
        /// Replaced with a new object each time actor properties arrive in a room. OnMyActorUpdated
        /// and OnLevelUp below forward to whatever object this field currently holds.
        /// </summary>
        public MyActorProperties MyActor = new MyActorProperties();

        /// <summary>
        /// Created in Awake around _networkClient. The peer sends every request, and the client
        /// receives replies, status changes and events through the delegates set in
        /// InitializeListeners.
        /// </summary>
        private NetworkPeer _networkPeer;
        private NetworkClient _networkClient;
        /// <summary>
        /// Shared by nearly every handler. Its Actors list is emptied by ClearData, rebuilt on each
        /// actor-properties reply and kept when a game-properties reply swaps in a new
        /// RoomProperties.
        /// </summary>
        public RoomProperties CurrentRoomProperties;
        /// <summary>
        /// Rebuilt in full by a RoomList event and patched by RoomUpdateList events. JoinGame
        /// overloads search it to find a room's password by RoomID.
        /// </summary>
        public List<Room> RoomList;

        /// <summary>
        /// Cached owner used to detect an ownership change. ClearData sets it to null, so the first
        /// actor list after a room join always counts as a change.
        /// </summary>
        [SerializeField]
        private ActorProperties currentRoomOwner;

        /// <summary>
        /// True exactly when the last deck count from the server was zero. For example, a count of
        /// 0 sets it true and a count of 5 sets it false.
        /// </summary>
        private bool _updateCardFromHand;
        #endregion

        #region Utility
        /// <summary>
        /// These properties forward to the current MyActor object. A handler assigned here before
        /// MyActor is replaced is carried over only because HandleGetPlayerProperties copies
        /// OnLevelUp and passes OnMyActorUpdated into Initialize.
        /// </summary>
        public UnityAction<ActorProperties> OnMyActorUpdated { get { return MyActor.OnMyActorUpdated; } set { MyActor.OnMyActorUpdated = value; } }
        public UnityAction<int,int> OnLevelUp { get { return MyActor.OnLevelUp; } set { MyActor.OnLevelUp = value; } }
        /// <summary>
        /// The private setter records the old value in _currentState, logs the change and raises
        /// OnStateChanged. Assigning the same value again still raises the event.
        /// </summary>
        public NetworkState State
		{
            get { return _state; }
            private set
            {
                _currentState = _state;
                _state = value;
                Debug.Log("State Changed To: " + _state);
                if (OnStateChanged != null)
                    OnStateChanged(_state);
            }
		}

        /// <summary>
        /// The owner is whichever actor sits at index 0 of Actors. That is the first entry
        /// enumerated from the server's actor hashtable, and indexing an empty list throws.
        /// </summary>
        public ActorProperties RoomOwner
		{
            get { return CurrentRoomProperties.Actors[0]; }
        }

        /// <summary>
        /// Built fresh on every read, so changes to IPAddress or Port in the inspector apply to the
        /// next Connect call.
        /// </summary>
        private string _connection { get { return IPAddress + ":" + Port; } }
        public string LobbyName { get { return _lobbyName + "_lobby"; } }
		#endregion

		#region Unity Callback Function

		/// <summary>
		/// Keeps one instance. A second controller is destroyed.
		/// </summary>
		private void Awake()
		{
            // An earlier controller already exists, so this duplicate destroys its GameObject and
            // returns before creating a second peer or registering listeners.
            if (_instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            if(DontDestroy)
                DontDestroyOnLoad(this.gameObject);

			// The client has to exist before the peer because the peer is constructed around it
			// and uses UDP.
			_networkClient = new NetworkClient();
			_networkPeer = new NetworkPeer(_networkClient, ConnectionProtocol.Udp);
            _instance = this;
            // Hooks the client's callbacks only after _instance is assigned, so any handler that
            // runs later can rely on Instance.
            InitializeListeners();
		}

		private void Update()
		{
			// Pumps the peer once per frame. Sending queued operations and dispatching incoming
			// data to the listeners depend on this call, so nothing arrives while the object is
			// inactive.
			_networkPeer.Service();
		}

        /// <summary>
        /// Routes operation replies, connection status and server events to this class's three
        /// dispatchers. Each assignment replaces whatever delegate the client held before.
        /// </summary>
        private void InitializeListeners()
        {
            _networkClient.OnResponse = OnOperationResponse;
			_networkClient.OnStatus = OnStatusChanged;
			_networkClient.OnEventRecevied = OnEvent;
        }

        /// <summary>
        /// Linear search of the room's actors by actor number. When no actor matches it logs an
        /// error and returns null, and the callers in this class use the result directly.
        /// </summary>
        private ActorProperties GetActor(int actorNumber)
        {
            for (int i = 0; i < CurrentRoomProperties.Actors.Count; i++)
            {
                if (actorNumber == CurrentRoomProperties.Actors[i].ActorNumber)
                {
                    return CurrentRoomProperties.Actors[i];
                }
            }
            Debug.LogError("Error actor null, with actor number: " + actorNumber);
            return null;
        }

		#endregion
       
        #region My Actor Function
        /// <summary>
        /// Stored by Connect and reused by GetPlayerInfo on the connect status. HandleGetID
        /// compares against it, and HandleGetPlayerProperties passes it to Initialize for this
        /// client's own actor.
        /// </summary>
        private string _sessionID = string.Empty;

		/// <summary>
		/// Connect to the game server
		/// </summary>
		public void Connect(string sessionID)
		{
			// Only starts a connection from Disconnected or Uninitialized, so calling Connect
			// again while connecting or connected does nothing, and the new session id is ignored.
			if (_state == NetworkState.Disconnected || _state == NetworkState.Uninitialized)
			{
				State = NetworkState.Connecting;
				_networkPeer.Connect(_connection, _lobbyName);
                // The session id is stored after the connect call, but the Connect status that
                // reads it is delivered later through Service in Update.
                _sessionID = sessionID;
			}
		}

		/// <summary>
		/// InputField overload for UI wiring; the field's text is used as the session id.
		/// </summary>
		public void Connect(InputField input)
		{
			Connect(input.text);
		}

		/// <summary>
		/// Disconnect from the game server
		/// </summary>
        public void Disconnect()
		{
			// Moves to Disconnecting right away. Disconnected is set only when the peer reports
			// the Disconnect status through OnStatusChanged.
			if (_state != NetworkState.Disconnected && _state != NetworkState.Uninitialized)
			{
				State = NetworkState.Disconnecting;
				_networkPeer.Disconnect();
			}
		}

        /// <summary>
        /// Sends the bot type as its integer value. The server's Botype reply is what raises
        /// OnBotTypeChanged.
        /// </summary>
        public void SetBotType(BotType type)
        {
            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.Botype,
                Parameters = new Dictionary<byte, object>()
                {
                    {(byte)Cangkulan.Photon.Enums.ParameterCode.Botype, (int)type}
                }

            }, true, 0, false);
        }

        /// <summary>
        /// Identifies the invitation only by the inviter's user id. The DeclineInvitation reply
        /// returns a pending JoinGame state to OnLobby.
        /// </summary>
        public void DeclineInvitation(InvitationRequest request)
        {
            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.DeclineInvitation,
                Parameters = new Dictionary<byte, object>()
                {
                    {(byte)Cangkulan.Photon.Enums.ParameterCode.InviteUserID, request.InviteUserID}
                }

            }, true, 0, false);
        }

        /// <summary>
        /// Switches to JoinGame before sending, so other join calls are refused while the
        /// acceptance is pending. A successful join reply then moves the state to OnGame in
        /// HandleJoin.
        /// </summary>
        public void AcceptInvitation(InvitationRequest request)
        {
            State = NetworkState.JoinGame;
            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.AcceptInvitation,
                Parameters = new Dictionary<byte, object>()
                {
                    {(byte)Cangkulan.Photon.Enums.ParameterCode.InviteUserID, request.InviteUserID}
                }

            }, true, 0, false);
        }

        /// <summary>
        /// Sends no parameters. The RestartGame reply clears IsPlaying and raises
        /// OnGameServerRestarted.
        /// </summary>
        public void RestartGame()
        {
            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.RestartGame,
            }, true, 0, false);
        }

        [System.Obsolete("Don't use this function", false)]
        public void RefreshActorProperties()
        {
            // Copies the actor numbers in list order into an array of the same length, then asks
            // the server for their properties, which HandleGetPlayerProperties processes.
            int[] actorNumbers = new int[CurrentRoomProperties.Actors.Count];
            int i = 0;
            foreach (ActorProperties item in CurrentRoomProperties.Actors)
            {
                actorNumbers[i] = item.ActorNumber;
                i++;
            }

            GetActorProperties(actorNumbers);
        }

        /// <summary>
        /// The effect is sent as an integer. The BuyBooster reply carries the new booster cards,
        /// which are added to MyActor.
        /// </summary>
        public void BuyBooster(Card.CardEffect effect)
        {
            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.BuyBooster,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.EffectBooster, (int)effect }
                }

            }, true, 0, false);
        }

        /// <summary>
        /// Asks the server for the profile tied to a session id. HandleGetID applies the reply only
        /// when the returned session id equals _sessionID.
        /// </summary>
        public void GetPlayerInfo(string sessionID)
        {
            Debug.Log("Get Player Info");
			_networkPeer.OpCustom(new OperationRequest()
			{
				OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.GetID,
				Parameters = new Dictionary<byte, object>()
				{
					{ (byte)Cangkulan.Photon.Enums.ParameterCode.SessionID, sessionID },
				}
			}, true, 0, false);
		}

        /// <summary>
        /// The text must parse as an integer; otherwise int.Parse throws before any request is
        /// sent.
        /// </summary>
        public void KickPlayer(InputField input)
        {
            KickPlayer(int.Parse(input.text));
        }

        public void KickPlayer(int actorNumber)
        {
            // Checked on the client as well: a non-owner call returns without sending anything.
            if (!MyActor.IsRoomOwner)
                return;

            _networkPeer.OpCustom(new OperationRequest()
			{
				OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.KickPlayer,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.Actornr, actorNumber },
                }
			}, true, 0, false);
        }

        public void SetPlayerSeat(InputField inputField)
        {
            SetPlayerSeat(int.Parse(inputField.text));
        }

        /// <summary>
        /// Only requests the seat. The local seat changes when the SetPlayerSeat reply reaches
        /// HandleSetPlayerSeat.
        /// </summary>
        public void SetPlayerSeat(int seatIndex)
        {
            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.SetPlayerSeat,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.SeatIndex, seatIndex },
                }
            }, true, 0, false);
        }

        public void SetRoomPassword(string password)
        {
            // Room setters apply only inside a game, because they change the properties of the
            // room this client is in.
            if (State != NetworkState.OnGame)
            {
                Debug.LogError("You are not in game");
                return;
            }

            var roomPassword = new Hashtable();
            roomPassword.Add((byte)Cangkulan.Photon.Enums.ParameterCode.Password, password);
            // Sends the change to the server, applies it to the local copy at once so the UI can
            // show it, then asks for the room properties again.
            _networkPeer.OpSetPropertiesOfGame(roomPassword, true, 0);
            CurrentRoomProperties.SetPassword(password);
            GetRoomProperties();
        }

        /// <summary>
        /// The bet is stored as gems in the room properties. Same pattern as SetRoomPassword: send,
        /// update locally, then re-request.
        /// </summary>
        public void SetBet(int gem)
        {
			if (State != NetworkState.OnGame)
			{
				Debug.LogError("You are not in game");
				return;
			}

			var bet = new Hashtable();
			bet.Add((byte)Cangkulan.Photon.Enums.ParameterCode.Bet, gem);
            _networkPeer.OpSetPropertiesOfGame(bet, true, 0);
			CurrentRoomProperties.SetGem(gem);
			GetRoomProperties();
        }

        public void SetBet(InputField input)
        {
            SetBet(int.Parse(input.text));
        }

        /// <summary>
        /// Same send, local update and re-request pattern as the other room setters, applied to the
        /// room's display name.
        /// </summary>
        public void SetRoomName(string newRoomName)
        {
			if (State != NetworkState.OnGame)
			{
				Debug.LogError("You are not in game");
				return;
			}

            var room = new Hashtable();
			room.Add((byte)Cangkulan.Photon.Enums.ParameterCode.GameName, newRoomName);
			_networkPeer.OpSetPropertiesOfGame(room, true, 0);
			CurrentRoomProperties.SetRoomName(newRoomName);
			GetRoomProperties();
        }

        /// <summary>
        /// Requests five room fields by their parameter codes: name, max players, open flag, bet
        /// and password.
        /// </summary>
        public void GetRoomProperties()
        {
            _networkPeer.OpGetPropertiesOfGame(new byte[]
                {
						(byte)Cangkulan.Photon.Enums.ParameterCode.GameName,
						(byte)Cangkulan.Photon.Enums.ParameterCode.MaxPlayer,
						(byte)Cangkulan.Photon.Enums.ParameterCode.IsOpen,
						(byte)Cangkulan.Photon.Enums.ParameterCode.Bet,
						(byte)Cangkulan.Photon.Enums.ParameterCode.Password,
                }, 0);
        }

        public void JoinLobby()
        {
			// JoinLobby is also in the refused set, so a second lobby join cannot start while one
			// is pending.
			if (State == NetworkState.Disconnected || State == NetworkState.Uninitialized || State == NetworkState.JoinLobby)
			{
				Debug.LogError("Network Not Connected");
				return;
			}

			// Set before sending so the JoinGame reply can be told apart in HandleJoin: from
			// JoinLobby it moves to OnLobby and clears room data.
			State = NetworkState.JoinLobby;
			_networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.JoinLobby, new Dictionary<byte, object>()
			{
				{(byte)Cangkulan.Photon.Enums.ParameterCode.LobbyName, LobbyName},
				{(byte)Cangkulan.Photon.Enums.ParameterCode.ActorProperties, new Hashtable()
					{
						{(byte)Cangkulan.Photon.Enums.ParameterCode.ActorName, MyActor.ActorName},
						{(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr, 0},
						{(byte)Cangkulan.Photon.Enums.ParameterCode.Level, MyActor.Level},
						{(byte)Cangkulan.Photon.Enums.ParameterCode.Gem, MyActor.Gems},
					}
				},
				// A lobby join made to rejoin a running game asks the server to put the player back.
				{(byte)Cangkulan.Photon.Enums.ParameterCode.IsRequest, LansaRen.Cangkulan.Controller.Multiplayer.GameManager.IsRejoin},
			}, true);
        }

        /// <summary>
        /// The literal lobby name equals the value of LobbyName. Both are sent as
        /// "Cangkulan_lobby".
        /// </summary>
        public void LeaveLobby()
        {
            if (State == NetworkState.Disconnected || State == NetworkState.Uninitialized)
            {
                Debug.LogError("Network Not Connected");
                return;
            }

            State = NetworkState.LeaveLobby;
            // The state stays LeaveLobby afterwards. Nothing in OnOperationResponse moves it on
            // when this request is answered.
            _networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.LeaveLobby, new Dictionary<byte, object>()
            {
                { (byte)Cangkulan.Photon.Enums.ParameterCode.LobbyName, "Cangkulan_lobby" },
            }, true);
        }

        /// <summary>
        /// Besides refusing without a connection, it refuses while a join, a game or matchmaking is
        /// already under way, so only one room request is in flight.
        /// </summary>
        public void CreateGame()
        {
            if (State == NetworkState.Disconnected || State == NetworkState.Uninitialized)
            {
                Debug.LogError("Network Not Connected");
                return;
            }

            if (State == NetworkState.JoinGame || State == NetworkState.OnGame || State == NetworkState.Matchmaking)
            {
                Debug.LogError("Already Call Create Game");
                return;
            }

            // The display name is built from the player's name. For example, an actor named
            // "Player1" gets "Player1's Room".
            var gameName = MyActor.ActorName + "'s Room";

			State = NetworkState.JoinGame;
			// Defaults for a new room: three players, closed, a bet of 50, no password, a level
			// requirement equal to the creator's own level, and a random start.
			var gameProperties = new Hashtable()
			{
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.GameName, gameName },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.MaxPlayer, 3 },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.IsOpen, false },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.Bet, 50 },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.Password, string.Empty },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.LevelRequirement, MyActor.Level },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.IsRandomStart, true },
			};

			// The creator starts unseated with seat index -1, not ready and not using a booster.
			var playerProperties = new Hashtable()
			{
				{(byte)Cangkulan.Photon.Enums.ParameterCode.ActorName, MyActor.ActorName },
				{(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr, MyActor.ActorNumber },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.Level, MyActor.Level },
                { (byte)Cangkulan.Photon.Enums.ParameterCode.Gem, MyActor.Gems},
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.SeatIndex, -1 },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.IsReady, false },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.IsUsingBooster, false },
			};

            // The actor name itself, not gameName, is passed as the room identifier. The
            // properties hashtables carry the display name and settings.
            _networkPeer.OpJoin(LobbyName,
								MyActor.ActorName,
								gameProperties,
								playerProperties, true);
        }

        public void ChangeCardSleeve(int id)
        {
            ChangeItem(id, ItemType.CardSleeve);
        }
        public void ChangeTableBackground(int id)
        {
            ChangeItem(id, ItemType.TableBackground);
        }

        /// <summary>
        /// The item type is sent as a byte, and the ChangeItem and UpdateItem replies cast it back
        /// from byte to ItemType.
        /// </summary>
        private void ChangeItem(int itemID, ItemType itemType)
        {
            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.ChangeItem,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.ItemID, itemID},
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.ItemType, (byte)itemType }
                }
            }, true, 0, false);
        }

        /// <summary>
        /// A true request starts matchmaking and a false one cancels it. Both send the player's
        /// number, level and gems.
        /// </summary>
        public void AutoMatchMaking(bool isRequest)
        {
            if (State == NetworkState.Disconnected || State == NetworkState.Uninitialized)
            {
                Debug.LogError("Network Not Connected");
                return;
            }

            // The state changes before the request is sent. Cancelling moves straight back to
            // OnLobby without waiting for a reply, while a match is confirmed by the JoinGame
            // reply moving Matchmaking to OnGame.
            if (isRequest)
            {
                State = NetworkState.Matchmaking;
            }
            else
            {
                State = NetworkState.OnLobby;
            }

            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.MatchMaking,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.IsRequest, isRequest },
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.Actornr, MyActor.ActorNumber },
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.ActorProperties, new Hashtable()
                        {
                            { (byte)Cangkulan.Photon.Enums.ParameterCode.Level, MyActor.Level},
                            { (byte)Cangkulan.Photon.Enums.ParameterCode.Gem, MyActor.Gems},
                        }
                    },
                }
            }, true, 0, false);
        }

        /// <summary>
        /// Looks up the invited room's password in RoomList and joins the invited seat. Without a
        /// match the password stays empty, and with several matches the last one wins.
        /// </summary>
        public void JoinGame(InvitationRequest request)
        {
            string password = string.Empty;
            foreach(Room item in RoomList)
            {
                if(item.RoomID == request.RoomID)
                {
                    password = item.Password;
                }
            }
            JoinGame(request.RoomID, password, request.SeatIndex);
        }

        /// <summary>
        /// Same lookup by the text typed as a room id, joining with seat index -1 so no particular
        /// seat is asked for.
        /// </summary>
        public void JoinGame(InputField roomNameField)
        {
            string password = string.Empty;
            foreach(Room item in RoomList)
            {
                if(item.RoomID == roomNameField.text)
                {
                    password = item.Password;
                }
            }
            JoinGame(roomNameField.text, password, -1);
        }

        [Space(1)]
        [Header("Network Setting")]
        public bool IsAutoJoinLobby = true;
		/// <summary>
		/// IsAutoJoinLobby above is read by OnStatusChanged to join the lobby automatically after
		/// connecting. This overload performs the actual join.
		/// </summary>
		public void JoinGame(string roomName, string password, int seatIndex)
		{
			if (State == NetworkState.Disconnected || State == NetworkState.Uninitialized)
			{
				Debug.LogError("Network Not Connected");
				return;
			}

            // A join is refused while another join, a game or matchmaking is in progress,
            // mirroring CreateGame.
            if(State == NetworkState.JoinGame || State == NetworkState.OnGame || State == NetworkState.Matchmaking)
            {
                Debug.LogError("Already Call Join Game");
                return;
            }

            State = NetworkState.JoinGame;
			// Only the password and a false random-start flag are sent as game properties. The
			// room's other settings come from the server.
			var gameProperties = new Hashtable()
			{
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.Password, password},
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.IsRandomStart, false },
			};

			var playerProperties = new Hashtable()
			{
				{(byte)Cangkulan.Photon.Enums.ParameterCode.ActorName, MyActor.ActorName },
				{(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr, MyActor.ActorNumber },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.Level, MyActor.Level },
                { (byte)Cangkulan.Photon.Enums.ParameterCode.Gem, MyActor.Gems},
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.SeatIndex, seatIndex},
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.IsReady, false },
				{ (byte)Cangkulan.Photon.Enums.ParameterCode.IsUsingBooster, false },
			};

            _networkPeer.OpJoin(LobbyName,
								roomName,
								gameProperties,
								playerProperties, true);
		}

        public void LeaveRoom()
        {
            // Room data is reset locally before the leave is sent. The LeaveGame reply then moves
            // the state to OnLobby and clears actors only if the state is still LeaveGame.
            CurrentRoomProperties.Restart();
			State = NetworkState.LeaveGame;
			_networkPeer.OpLeave();
		}

        public void Search(InputField input)
        {
            Search(input.text);
        }

        /// <summary>
        /// Packs the ids into a hashtable keyed by position, so ["a","b"] becomes {0:"a", 1:"b"}.
        /// An empty array sends an empty hashtable.
        /// </summary>
        public void GetFacebookFriendOnline(string[] fbids)
        {
            Hashtable data = new Hashtable();

            int i = 0;
            foreach (string fbid in fbids)
            {
                data.Add(i, fbid);
                i++;
            }

            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.GetOnlineFBFriend,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.GetFacebookFriend, data },
                }

            }, true, 0, false);
        }

        /// <summary>
        /// Only the empty string is rejected. Any other text is sent under the Password parameter
        /// code, and the reply is handled by HandleSearch.
        /// </summary>
        public void Search(string searchName)
        {
            if (searchName == string.Empty)
            {
                Debug.LogError("search name must be filled");
                return;
            }

            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.Search,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.Password, searchName }
                }
            }, true, 0, false);
        }

        public void InviteFacebookFriend(InputField input)
        {
            InviteFacebookFriend(input.text,-1);
        }

        /// <summary>
        /// From the lobby the state moves to JoinGame, which blocks other join requests until the
        /// invitation is answered. In any other state it is left unchanged.
        /// </summary>
        public void InviteFacebookFriend(string fbID, int seatNumber)
        {
            if (State == NetworkState.OnLobby)
            {
                State = NetworkState.JoinGame;
            }

            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.InvitingFacebookFriend,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.FBID, fbID},
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.SeatIndex, seatNumber},
                }
            }, true, 0, false);
        }

        #endregion

        #region Other Actor Function

        /// <summary>
        /// Sends on/off for one actor's booster effect. The UseBooster reply updates that actor's
        /// IsUsingBooster flag and raises OnBoosterUse.
        /// </summary>
        public void UseBooster(int actorNumber, Card.CardEffect effect, bool use)
        {
            _networkPeer.OpCustom(new OperationRequest()
            {
                OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.UseBooster,
                Parameters = new Dictionary<byte, object>()
                {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.Actornr, actorNumber },
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.EffectBooster, (int)effect},
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.IsUsingBooster, use },
                }
            }, true, 0, false);
        }

        #endregion

        #region Chat
		/// <summary>
		/// Send Chat Message in Global Chat
		/// </summary>
		/// <param name="message">Message.</param>
		public void SendChat(string message)
		{
            // An empty message is dropped without sending.
            if (message != string.Empty)
            {
                _networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.Chat, new Dictionary<byte, object>() {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.Messages, message },
                }, true);
            }
		}

        /// <summary>
        /// The emote index travels as a string under the Messages code, and HandleEmot parses it
        /// back with int.Parse.
        /// </summary>
        public void SendEmot(int index)
        {
            _networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.Emot, new Dictionary<byte, object>() {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.Messages, index.ToString()},
                }, true);
        }

        public void SendQuickChat(int index)
        {
            _networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.QuickChat, new Dictionary<byte, object>() {
                    { (byte)Cangkulan.Photon.Enums.ParameterCode.Messages, index.ToString()},
                }, true);
        }
        #endregion

        #region Send Info

		/// <summary>
		/// Send Exchange card ready to exchange card
		/// </summary>
		public void SendExchangeCard(int actorNumber)
		{
			_networkPeer.OpCustom(new OperationRequest()
			{
				OperationCode = (byte)Cangkulan.Photon.Enums.OperationCode.ExchangeCard,
				Parameters = new Dictionary<byte, object>()
				{
					{(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr, actorNumber},
				}
			}, true, 0, false);
		}

        /// <summary>
		/// Send Card you choose to other actor
		/// </summary>
		/// <param name="card">Card in hand</param>
		public void SendCard(Card card)
        {
            // A card is identified by its index in hand, and its effect is sent alongside as an
            // integer.
            Dictionary<byte, object> data = new Dictionary<byte, object>();
            data.Add((byte)Cangkulan.Photon.Enums.ParameterCode.CardIndex, card.CardIndex);
            data.Add((byte)Cangkulan.Photon.Enums.ParameterCode.EffectCardNumber, (int)card.Effect);
			_networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.SendCard, data, true);
		}

		/// <summary>
		/// Cangkul Card
		/// </summary>
		public void CangkulCard()
		{
			// Sent with no parameters; the server knows whose turn it is.
			_networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.Cangkul, null, true);
		}

        /// <summary>
        /// The Ready reply comes back to HandlerSetReady, which updates the matching actor and
        /// raises OnReadyChanged.
        /// </summary>
        public void SetReady(bool value)
        {
			_networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.Ready, new Dictionary<byte, object>()
			{
				{(byte)Cangkulan.Photon.Enums.ParameterCode.IsReady, value}
			}, true);
        }

        /// <summary>
        /// Cancel Send Card
        /// </summary>
        public void CancelSend()
        {
			_networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.Cancel, new Dictionary<byte, object>(), true);
        }

        /// <summary>
        /// Start The Game
        /// </summary>
        public void StartTheGame(string sceneName)
        {
            // The scene name is remembered here and also taken from the server's StartGame reply.
            // OnLevelWasLoaded compares the loaded scene against it.
            _sceneName = sceneName;
            _networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.StartGame,
                        new Dictionary<byte, object>()
                        {
                            { (byte)Cangkulan.Photon.Enums.ParameterCode.Name, sceneName }
                        }, true);
        }

		private void OnLevelWasLoaded(int level)
		{
            // Unity calls this after every scene load. Only the scene named in _sceneName triggers
            // the in-game announcement and the switch to OnGame.
            if (Application.loadedLevelName == _sceneName)
			{
				// Tells the server this peer has entered the game scene, then marks the local game
				// as running.
				_networkPeer.OpCustom((byte)Cangkulan.Photon.Enums.OperationCode.InGamePeer,
											new Dictionary<byte, object>()
											{
												{ (byte)241, true }
											}, true);
                IsPlaying = true;

                // Raised before State becomes OnGame, so listeners receive the actor list while
                // the state still shows the previous value.
                if (PlayerOnGameRoom != null)
                    PlayerOnGameRoom(CurrentRoomProperties.Actors.ToArray(), MyActor);

                State = NetworkState.OnGame;
			}
		}
		#endregion

		#region Handle Response

		/// <summary>
		/// Receiving seat update from server
		/// </summary>
		/// <param name="operationResponse">Operation response.</param>
		private void HandleSetPlayerSeat(OperationResponse operationResponse)
		{
			// Both values are unboxed as int, so the server must send them as integers or the cast
			// throws.
			var actorNumber = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr];
			var seatIndex = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.SeatIndex];

			Debug.Log("Find actor with actorNumber: " + actorNumber);
			// Updates the seat on the room-list entry first. MyActor is set separately because it
			// may be a different object from the list entry until an actor-properties reply makes
			// MyActor part of the list.
			GetActor(actorNumber).SeatIndex = seatIndex;

            if (actorNumber == MyActor.ActorNumber)
			{
				MyActor.SeatIndex = seatIndex;
			}
		}

		private void HandleUpdateCard(OperationResponse operationResponse)
		{
            List<Card> newCardList = new List<Card>();
            // The source is read and then removed from the parameters, so only the card list is
            // left for this handler to use.
            RecieveCardFrom from = (RecieveCardFrom)(int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.From];
            operationResponse.Parameters.Remove((byte)Cangkulan.Photon.Enums.ParameterCode.From);

            Hashtable cardHolder = (Hashtable)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.CardList];
            foreach (DictionaryEntry newCard in cardHolder)
            {
                // Each hashtable key is a card number boxed as a byte, so it is unboxed as byte
                // before widening to int. The value is the card's effect boxed as an int.
                Card card = new Card((int)(byte)newCard.Key);
                Debug.Log((Card.CardEffect)(int)newCard.Value);
                card.SetEffect((Card.CardEffect)(int)newCard.Value);
                newCardList.Add(card);
            }

            // Replaces the whole hand with the server's list rather than merging. The cards come
            // in the hashtable's enumeration order.
            MyActor.CardOnHand = newCardList;

            if (OnCardUpdated != null)
                OnCardUpdated(newCardList.ToArray(), from);
			
		}

        private void HandleUpdateOpenCard(OperationResponse operationResponse)
        {
            Hashtable cardHolder = (Hashtable)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.OpenCardList];
            List<Card> cards = new List<Card>();
            foreach (DictionaryEntry weight in cardHolder)
            {
                Hashtable cardData = (Hashtable)weight.Value;
                // Every card's fields sit in a nested hashtable. Enum values arrive boxed as int,
                // so they are unboxed as int and then narrowed to byte before becoming CardType.
                Card card = new Card((int)cardData[(byte)Cangkulan.Photon.Enums.ParameterCode.CardNumber]);
                card.ActorNumber = (int)cardData[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr];
                card.IsOriginCardJoker = (bool)cardData[(byte)Cangkulan.Photon.Enums.ParameterCode.OriginCardJoker];
                card.OriginalType = (Card.CardType)(byte)(int)cardData[(byte)Cangkulan.Photon.Enums.ParameterCode.OriginCardType];
                card.SetEffect((Card.CardEffect)(int)cardData[(byte)Cangkulan.Photon.Enums.ParameterCode.EffectCardNumber]);
                card.Type = (Card.CardType)(byte)(int)cardData[(byte)Cangkulan.Photon.Enums.ParameterCode.CardType];
                cards.Add(card);
            }

            if (OnOpenCardUpdated != null)
                OnOpenCardUpdated(cards.ToArray());
        }

        /// <summary>
        /// Resetting currentRoomOwner to null makes the next actor list report a room-owner change.
        /// </summary>
        private void ClearData()
        {
            currentRoomOwner = null;
			CurrentRoomProperties.Actors.Clear();
			CurrentRoomProperties.Restart();
        }

        /// <summary>
        /// Called for a successful JoinGame reply. A lobby join lands in OnLobby with room data
        /// cleared, a room join or matchmaking lands in OnGame, and any other state is left alone.
        /// </summary>
        private void HandleJoin()
        {
            switch (State)
            {
                case NetworkState.JoinLobby:
                    State = NetworkState.OnLobby;
					ClearData();
					break;
                case NetworkState.JoinGame:
                case NetworkState.Matchmaking:
                    State = NetworkState.OnGame;
                    break;
            }
		}

        /// <summary>
        /// Handles a properties reply parameter by parameter. Game properties replace the room
        /// object, and actor properties rebuild the actor list and MyActor.
        /// </summary>
        private void HandleGetPlayerProperties(Dictionary<byte, object> parameters)
        {
			foreach (KeyValuePair<byte, object> parameter in parameters)
			{
				switch (parameter.Key)
				{
					default:
						Debug.Log("Response Properties: " + parameter);
						break;
					case (byte)Cangkulan.Photon.Enums.ParameterCode.GameProperties:
						{
							Debug.Log("Game Propeties");
							// Keeps the existing Actors list on the new properties object, so the
							// actors rebuilt from earlier replies survive a game-properties
							// refresh.
							RoomProperties newProps = new RoomProperties(parameter);
							newProps.Actors = CurrentRoomProperties.Actors;
                            CurrentRoomProperties = newProps;

                            if (OnPropertiesUpdated != null)
                                OnPropertiesUpdated(CurrentRoomProperties);
						}
						break;
					case (byte)Cangkulan.Photon.Enums.ParameterCode.ActorProperties:
						{
							Debug.Log("Get Actors Propeties");
                            Hashtable recieveActors = (Hashtable)parameter.Value;
                            int index = 0;

                            // The list is emptied and rebuilt in enumeration order, so Actors[0],
                            // and with it RoomOwner, is the first actor the hashtable yields.
                            CurrentRoomProperties.Actors.Clear();
							foreach (DictionaryEntry actor in recieveActors)
							{
								// The key goes through ToString and int.Parse, so byte, int or
								// string keys all give the same actor number.
								int actorNumber = int.Parse(actor.Key.ToString());
								MyActorProperties temp = new MyActorProperties();

								CurrentRoomProperties.Actors.Add(temp);

                                Hashtable data = (Hashtable)actor.Value;
								// For this client's own entry, a new MyActorProperties is
								// initialised with the list index, session id, booster callbacks
								// and existing booster cards. Items and the level-up handler are
								// carried over, and the object becomes the new MyActor.
								if (actorNumber == MyActor.ActorNumber)
								{
                                    temp.Items = MyActor.Items;
									temp.Initialize(index, _sessionID, actorNumber, data, OnBoosterUse, MyActor.BoosterCard, OnMyActorUpdated);
                                    temp.OnLevelUp = MyActor.OnLevelUp;
									MyActor = temp;
								}
								else
								{
                                    temp.ActorNumber = actorNumber;
                                    temp.ActorName = data[(byte)Cangkulan.Photon.Enums.ParameterCode.ActorName].ToString();
									// Other actors are marked as room owner only when they are
									// first in the enumeration, which matches RoomOwner reading
									// Actors[0].
									temp.IsRoomOwner = index == 0;
                                    temp.SetLevel(int.Parse(data[(byte)Cangkulan.Photon.Enums.ParameterCode.Level].ToString()));
                                    temp.Gems = int.Parse(data[(byte)Cangkulan.Photon.Enums.ParameterCode.Gem].ToString());
									temp.UserID = int.Parse(data[(byte)Cangkulan.Photon.Enums.ParameterCode.UserID].ToString());
									temp.FBID = data[(byte)Cangkulan.Photon.Enums.ParameterCode.FBID].ToString();
									temp.WinCount = int.Parse(data[(byte)Cangkulan.Photon.Enums.ParameterCode.WinCount].ToString());
									temp.LoseCount = int.Parse(data[(byte)Cangkulan.Photon.Enums.ParameterCode.LoseCount].ToString());
                                    temp.Exp = int.Parse(data[(byte)Cangkulan.Photon.Enums.ParameterCode.Exp].ToString());
                                    // Subscribes the controller's OnOtherActorUpdated to this
                                    // actor. The delegate value at this moment is combined, so
                                    // listeners added later are not included.
                                    temp.OnOtherActorUpdated += OnOtherActorUpdated;
                                    temp.SeatIndex = (int)data[(byte)Cangkulan.Photon.Enums.ParameterCode.SeatIndex];
                                    temp.IsReady = (bool)data[(byte)Cangkulan.Photon.Enums.ParameterCode.IsReady];
									temp.UseBooster(OnBoosterUse, (bool)data[(byte)Cangkulan.Photon.Enums.ParameterCode.IsUsingBooster]);

                                    temp.SetItem(ItemType.CardSleeve, (int)data[(byte)Cangkulan.Photon.Enums.ParameterCode.CardSleeveID]);
                                    temp.SetItem(ItemType.TableBackground, (int)data[(byte)Cangkulan.Photon.Enums.ParameterCode.TableBackgroundID]);

                                    Debug.Log("Seat Index: " + temp.SeatIndex + " ActorName " + temp.ActorName);
								}

								index++;
							}

                            // Returns from the whole method, not just this case, so outside a game
                            // no room event is raised and any parameters not yet enumerated are
                            // skipped.
                            if (State != NetworkState.OnGame)
                                return;

                            if (PlayerOnGameRoom != null)
                                PlayerOnGameRoom(CurrentRoomProperties.Actors.ToArray(), MyActor);

                            // An owner change is detected by actor number, so a refreshed object
                            // for the same owner does not raise the event again.
                            if (currentRoomOwner == null || currentRoomOwner.ActorNumber != RoomOwner.ActorNumber)
                            {
                                Debug.Log("Current Room Owner Updated");
                                currentRoomOwner = RoomOwner;
                                if (OnRoomOwnerChanged != null)
                                {
                                    OnRoomOwnerChanged(RoomOwner);
                                    // Reference comparison works because MyActor was just set to
                                    // the same object stored in the list. A new owner who is this
                                    // client sends SetReady(false), but only when
                                    // OnRoomOwnerChanged has a subscriber.
                                    if (RoomOwner == MyActor)
                                    {
                                        SetReady(false);
                                    }
                                }
                            }
						}
						break;
				}
			}
		}

		/// <summary>
		/// Give Actor Status when leave and Refresh Actors
		/// </summary>
		/// <param name="eventData"></param>
		private void HandleLeaveEvent(EventData eventData)
		{
			// A leave event carries the same actor-number list as a join, so it triggers the same
			// refresh of actor and room properties.
			HandleJoinEvent(eventData);
		}

		/// <summary>
		/// Requests the full set of per-actor fields that HandleGetPlayerProperties reads,
		/// including ready, booster and item ids.
		/// </summary>
		private void GetActorProperties(int[] actorNumberList)
		{
			_networkPeer.OpGetPropertiesOfActor(actorNumberList,
												 new byte[] {
                                    							(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr,
			                                                    (byte)Cangkulan.Photon.Enums.ParameterCode.ActorName,
                                                                (byte)Cangkulan.Photon.Enums.ParameterCode.Gem,
			                                                    (byte)Cangkulan.Photon.Enums.ParameterCode.Level,
			                                                    (byte)Cangkulan.Photon.Enums.ParameterCode.SeatIndex,
												                (byte)Cangkulan.Photon.Enums.ParameterCode.UserID,
												                (byte)Cangkulan.Photon.Enums.ParameterCode.FBID,
												                (byte)Cangkulan.Photon.Enums.ParameterCode.LoseCount,
												                (byte)Cangkulan.Photon.Enums.ParameterCode.Exp,
			                                                    (byte)Cangkulan.Photon.Enums.ParameterCode.WinCount,
                                                                (byte)Cangkulan.Photon.Enums.ParameterCode.IsReady,
                                                                (byte)Cangkulan.Photon.Enums.ParameterCode.IsUsingBooster,
                                                                (byte)Cangkulan.Photon.Enums.ParameterCode.CardSleeveID,
                                                                (byte)Cangkulan.Photon.Enums.ParameterCode.TableBackgroundID,
											                }, 0);
		}

        /// <summary>
        /// Requests the properties of every actor listed in the event, then the room properties.
        /// The replies rebuild Actors and CurrentRoomProperties.
        /// </summary>
        private void HandleJoinEvent(EventData eventData)
        {
            int[] actors = (int[])eventData.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ActornrList];
            Debug.LogWarning("Get Actors Properties when join");
            GetActorProperties(actors);

            GetRoomProperties();
        }

		private void HandlerSetReady(OperationResponse operationResponse)
		{
			bool value= (bool)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.IsReady];

            // Builds a separate ActorProperties just for the event arguments. The room-list entry
            // is updated in the loop below.
            ActorProperties target = new ActorProperties();
            target.ActorName = operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ActorName].ToString();
            target.ActorNumber = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr];
            // Uses RoomOwner, so Actors must not be empty when a ready reply arrives.
            target.IsRoomOwner = target.ActorNumber == RoomOwner.ActorNumber;
            target.IsReady = value;

            foreach (ActorProperties actor in CurrentRoomProperties.Actors)
            {
                if (target.ActorNumber == actor.ActorNumber)
                {
                    actor.IsReady = value;
                }
            }

            Debug.Log(target.ActorName + "/" + value.ToString());
            
            if (OnReadyChanged != null)
                OnReadyChanged(target, value);
		}

        private void HandleTurn(OperationResponse operationResponse)
        {
            // Converts the actor number to that actor's position in Actors. For actors [5, 8, 9]
            // and a turn for 8 the index is 1. An unknown number leaves the index at 0.
            int actorTurn = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr];
            bool fromJoker = (bool)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.FromJoker];
            int actorTurnIndex = 0;

            Debug.Log("Actor Number turn: " + actorTurn);
            // Find Index
            for (int i = 0; i < CurrentRoomProperties.Actors.Count; i++)
			{
                if (CurrentRoomProperties.Actors[i].ActorNumber == actorTurn)
				{
                    actorTurnIndex = i;
                    break;
				}
			}
            Debug.Log("Index Get: " + actorTurnIndex);

            if (OnTurnChanged != null)
                OnTurnChanged(actorTurnIndex, fromJoker);
        }

        private void HandlePopup(OperationResponse operationResponse)
		{
            // The popup type arrives boxed as int, so it is unboxed as int and then narrowed to
            // byte before the enum cast.
            PopupType type = (PopupType)(byte)(int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.PopupType];
            if (type == PopupType.PopupInfo)
            {
                Popup popup = (Popup)(byte)(int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.PopupMessage];
                if (OnPopupCalled != null)
                {
                    // Only a WinRound popup names an actor, found by matching the number inside
                    // its ActorProperties hashtable. If nothing matches, the event gets null;
                    // every other info popup is sent with a null actor.
                    if (popup == Popup.WinRound)
                    {
                        ActorProperties actor = null;
                        Hashtable actorHash = (Hashtable)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ActorProperties];
                        foreach (ActorProperties item in CurrentRoomProperties.Actors)
                        {
                            if (item.ActorNumber == (int)actorHash[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr])
                            {
                                actor = item;
                            }
                        }
                        OnPopupCalled(actor, type, popup);
                    }
                    else
                    {
                        OnPopupCalled(null, type, popup);
                    }
                }
            }
            else
            {
                // Any non-info popup is handled as an error and shows the server's DebugMessage.
                if (OnPopupError != null)
                {
                    OnPopupError(operationResponse.DebugMessage, type);
                }
            }
		}

        private void HandleUpdateOtherCard(OperationResponse operationResponse)
        {
            int deckCount = (int)operationResponse.Parameters[(byte)63];
            int actorNumber = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr];
            // GetActor returns null for an actor not yet in the list; the coroutine's wait for
            // four actors makes that less likely.
            ActorProperties changedActor = GetActor(actorNumber);
            RecieveCardFrom recieve = (RecieveCardFrom)(int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.From];

			if (OnOtherCardUpdated != null)
				OnOtherCardUpdated(changedActor, deckCount, recieve);
        }

        private void HandleChat(OperationResponse operationResponse)
        {
            if(OnChatUpdated != null)
                OnChatUpdated((int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr], operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Messages].ToString());
        }

        private void HandleRoomList(EventData data)
        {
            // The RoomList event is a full snapshot. The list is cleared and refilled, so rooms
            // missing from the event disappear locally.
            Hashtable roomHolder = (Hashtable)data.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.RoomList];

            RoomList.Clear();
            foreach (DictionaryEntry room in roomHolder)
            {
                string roomID = room.Key.ToString();
                // Each room is a string array indexed by RoomValue, so numeric and boolean fields
                // are parsed from text, and a bad value throws while the list is only partly
                // rebuilt.
                string[] roomValue = (string[])room.Value;
                string roomName = roomValue[(int)Cangkulan.Photon.Enums.RoomValue.GameName];
                int playerCount = int.Parse(roomValue[(int)Cangkulan.Photon.Enums.RoomValue.PlayerCount]);
                string roomPassword = roomValue[(int)Cangkulan.Photon.Enums.RoomValue.Password];
                int roomBet = (int.Parse(roomValue[(int)Cangkulan.Photon.Enums.RoomValue.Bet]));
                int roomMaxPlayer = (int.Parse(roomValue[(int)Cangkulan.Photon.Enums.RoomValue.MaxPlayer]));
                bool roomIsPlaying = bool.Parse(roomValue[(int)Cangkulan.Photon.Enums.RoomValue.isPlaying]);
                string botype = roomValue[(int)Cangkulan.Photon.Enums.RoomValue.BotType];
                Room actualRoom = new Room(roomID, roomName, playerCount, roomPassword, roomBet, roomMaxPlayer, roomIsPlaying, botype);
                RoomList.Add(actualRoom);
            }

            if (OnRoomListUpdated != null)
                OnRoomListUpdated(RoomList.ToArray());
        }

        private void HandleRoomUpdatedList(EventData data)
        {
            Hashtable roomHolder = (Hashtable)data.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.RoomList];
            // An empty update changes nothing and returns without raising OnRoomListUpdated.
            if (roomHolder.Count == 0)
            {
                foreach (DictionaryEntry item in roomHolder)
                {
                    Debug.Log(item.Key + "/" + item.Value);
                }
                return;
            }

            foreach (DictionaryEntry room in roomHolder)
            {
                string roomID = room.Key.ToString();
                try
                {
                    // A value that parses to 0 marks the room as removed, and matching entries are
                    // deleted. A string array's ToString is not a number, so int.Parse throws and
                    // the catch below treats the value as room data.
                    if (int.Parse(room.Value.ToString()) == 0)
                    {

                        for (int i = 0; i < RoomList.Count; i++)
                        {
                            if (RoomList[i].RoomID == roomID)
                            {
                                RoomList.RemoveAt(i);
                            }
                        }
                    }
                }
                catch(Exception)
                {
                    // Reached when the value is room data rather than a removal marker. The fields
                    // are parsed the same way as in HandleRoomList.
                    string[] roomValue = (string[])room.Value;
                    string roomName = roomValue[(int)Cangkulan.Photon.Enums.RoomValue.GameName];
                    int playerCount = (int.Parse(roomValue[(int)Cangkulan.Photon.Enums.RoomValue.PlayerCount]));
                    string roomPassword = roomValue[(int)Cangkulan.Photon.Enums.RoomValue.Password];
                    int roomBet = (int.Parse(roomValue[(int)Cangkulan.Photon.Enums.RoomValue.Bet]));
                    int roomMaxPlayer = (int.Parse(roomValue[(int)Cangkulan.Photon.Enums.RoomValue.MaxPlayer]));
                    bool roomIsPlaying = bool.Parse(roomValue[(int)Cangkulan.Photon.Enums.RoomValue.isPlaying]);
                    string botype = roomValue[(int)Cangkulan.Photon.Enums.RoomValue.BotType];

                    // An existing room gets its player count, password, bet and playing flag
                    // updated in place, while its name, max players and bot type are kept. An
                    // unknown id is appended as a new room.
                    bool isNewRoom = true;
                    foreach (Room r in RoomList)
                    {
                        if (r.RoomID == roomID)
                        {
                            r.PlayerCount = playerCount;
                            r.Password = roomPassword;
                            r.Gem = roomBet;
                            r.IsPlaying = roomIsPlaying;
                            isNewRoom = false;
                        }
                    }

                    if(isNewRoom)
                    {
                        Room r = new Room(roomID, roomName, playerCount, roomPassword, roomBet, roomMaxPlayer, roomIsPlaying, botype);
                        
                        RoomList.Add(r);
                    }
                }
            }

            if (OnRoomListUpdated != null)
                OnRoomListUpdated(RoomList.ToArray());
        }

        private void HandleEmot(OperationResponse operationResponse)
        {
            var param = operationResponse.Parameters;
            int index = int.Parse(param[(byte)Cangkulan.Photon.Enums.ParameterCode.Messages].ToString());
			int emoteActor = int.Parse(param[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr].ToString());

            // Maps the index to an emote through ChatLibrary. An unknown index is reported through
            // the client's DebugReturn and no event is raised.
            EmotCode emot = ChatLibrary.Instance.FindEmote(index);
            if(emot == null)
            {
                _networkClient.DebugReturn(DebugLevel.ERROR, "Emoticon not found");
                return;
            }

            if (OnEmoticonUpdated != null)
                OnEmoticonUpdated(emoteActor, emot);
        }

        private void HandleQuickChat(OperationResponse operationResponse)
        {
            var param = operationResponse.Parameters;
            int index = int.Parse(param[(byte)Cangkulan.Photon.Enums.ParameterCode.Messages].ToString());
			int emoteActor = int.Parse(param[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr].ToString());

            QuickChatCode qc = ChatLibrary.Instance.FindQuickChat(index);
            if(qc == null)
            {
                _networkClient.DebugReturn(DebugLevel.ERROR, "Quick chat not found");
                return;
            }


            if (OnQuickChatUpdated!= null)
                OnQuickChatUpdated(emoteActor, qc);
        }

        private void HandleSearch(OperationResponse operationResponse)
        {
            // An empty reply means no room matched. It is reported through DebugReturn and
            // OnSearchFound is not raised.
            if(operationResponse.Parameters.Count < 1)
            {
                _networkClient.DebugReturn(DebugLevel.ERROR, "Search not found");
                return;
            }

            var parameter = operationResponse.Parameters;
            string roomID = parameter[(byte)111].ToString();
            Hashtable roomValue = (Hashtable)parameter[(byte)Cangkulan.Photon.Enums.ParameterCode.Room];
            // Unlike the room-list events, a search reply carries a hashtable keyed by the
            // RoomValue codes cast to byte, and every field is read through ToString and then
            // parsed.
            string roomName = roomValue[((byte)Cangkulan.Photon.Enums.RoomValue.GameName)].ToString();
            int playerCount = int.Parse(roomValue[((byte)Cangkulan.Photon.Enums.RoomValue.PlayerCount)].ToString());
            string roomPassword = roomValue[((byte)Cangkulan.Photon.Enums.RoomValue.Password)].ToString();
            int roomBet = int.Parse(roomValue[((byte)Cangkulan.Photon.Enums.RoomValue.Bet)].ToString());
            int roomMaxPlayer = int.Parse(roomValue[((byte)Cangkulan.Photon.Enums.RoomValue.MaxPlayer)].ToString());
            bool roomIsPlaying = bool.Parse(roomValue[((byte)Cangkulan.Photon.Enums.RoomValue.isPlaying)].ToString());
            string botype = roomValue[((byte)Cangkulan.Photon.Enums.RoomValue.BotType)].ToString();

            Room actualRoom = new Room(roomID, roomName, playerCount, roomPassword, roomBet, roomMaxPlayer, roomIsPlaying, botype);

            if(OnSearchFound != null)
            {
                OnSearchFound(actualRoom);
            }
            else
            {
                Debug.LogWarning(roomID);
            }
        }

        private void HandleGetID(OperationResponse operationResponse)
        {
            Hashtable actorValue = (Hashtable)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ActorProperties];

            string searchedSessionID = actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.SessionID].ToString();
            // The second value passed to SetLevel comes from the top-level Gem parameter when it
            // is present, otherwise 0.
            var profileLevel = operationResponse.Parameters.ContainsKey((byte)Cangkulan.Photon.Enums.ParameterCode.Gem) ? (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Gem] : 0;
            Debug.Log(searchedSessionID + "/" + _sessionID);
            // The profile is applied only when the returned session id equals the one stored by
            // Connect. Any other reply leaves MyActor untouched.
            if(searchedSessionID == _sessionID)
            {
				MyActor.SessionID = searchedSessionID;
				MyActor.Gems = int.Parse(actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.Gem].ToString());
				MyActor.SetLevel(int.Parse(actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.Level].ToString()), profileLevel);
				MyActor.LoseCount = int.Parse(actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.LoseCount].ToString());
				MyActor.WinCount = int.Parse(actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.WinCount].ToString());
				MyActor.Exp = int.Parse(actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.Exp].ToString());
				MyActor.ActorName = actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.ActorName].ToString();
				MyActor.UserID = int.Parse(actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.UserID].ToString());
				MyActor.FBID = actorValue[(byte)Cangkulan.Photon.Enums.ParameterCode.FBID].ToString();
            }
            else
            {
                Debug.LogError("Get other profile Not implemented yet");
            }
        }

        /// <summary>
        /// Builds a GameResult with one ActorResult per actor entry, sets the win streak, then
        /// picks the winner by actor number.
        /// </summary>
        private void HandleGameResult(OperationResponse operationResponse)
        {
            Hashtable gameResult = (Hashtable)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Result];
			
            int winnerActorNumber = (int)gameResult[(byte)Cangkulan.Photon.Enums.ParameterCode.WinnerActor];
			int teamWinStrike = (int)gameResult[(byte)Cangkulan.Photon.Enums.ParameterCode.TeamWinStrike];
            Hashtable actors = (Hashtable)gameResult[(byte)Cangkulan.Photon.Enums.ParameterCode.Actors];
			GameResult result = new GameResult();
			
			foreach (DictionaryEntry item in actors)
	        {
				ActorResult actor = new ActorResult();
				// The actor key is unboxed directly as int, so the server must send integer keys
				// here.
				actor.ActorNumber = (int)item.Key;
				Hashtable actorData = (Hashtable)item.Value;
				actor.ActorName = actorData[(byte)6].ToString();
                actor.FBID = actorData[(byte)7].ToString();
				actor.GetExp = (int)actorData[(byte)Cangkulan.Photon.Enums.ParameterCode.GetExp];
                actor.GetGem = (int)actorData[(byte)Cangkulan.Photon.Enums.ParameterCode.GetGem];
                actor.GetGemBonus = (int)actorData[(byte)Cangkulan.Photon.Enums.ParameterCode.GetGemBonus];
                actor.LoseGem = (int)actorData[(byte)Cangkulan.Photon.Enums.ParameterCode.LoseGem];
                actor.LoseGemPenalty = (int)actorData[(byte)Cangkulan.Photon.Enums.ParameterCode.LoseGemPenalty];
				result.Actors.Add(actor);
	        }
			result.WinStreak = teamWinStrike;

			// When no actor matches the winner number, WinnerActor keeps whatever value GameResult
			// starts with.
			foreach (var actor in result.Actors)
			{
				if (actor.ActorNumber == winnerActorNumber)
				{
					result.WinnerActor = actor;
					break;
				}
			}

            // With no subscriber the result is only logged name by name.
            if(OnGameResultUpdated!= null)
                OnGameResultUpdated(result);
            else
            {
                foreach (var actorResult in result.Actors)
                {
                    Debug.Log(actorResult.ActorName);
                }
            }
        }

		#endregion

		#region Response

		/// <summary>
		/// Event come from server
		/// </summary>
		/// <param name="eventData">Event data.</param>
        private void OnEvent(EventData eventData)
        {
            // Server-pushed events. Unknown codes are logged and ignored, and the room-related
            // ones update local state before raising callbacks.
            switch (eventData.Code)
            {
                default:
                    Debug.Log("Unknown Event Code: " + eventData.Code);
                    break;
                case (byte)Cangkulan.Photon.Enums.EventCode.PropertiesChanged:
                    {
                        Debug.Log("Properties Changed");
                        foreach (var item in eventData.Parameters)
                        {
                            Debug.LogWarning(item.Key + "/" + item.Value);
                        }
                        // Only the changed properties are sent. Each one is applied to the
                        // existing CurrentRoomProperties rather than replacing it.
                        Hashtable roomProperties = (Hashtable)eventData.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Properties];

                        foreach(DictionaryEntry property in roomProperties)
                        {
                            Debug.Log(property.Key + "/" + property.Value);
                            // Key and value are both passed through text, so SetProperties
                            // receives an int code and a string whatever boxed types the server
                            // used.
                            CurrentRoomProperties.SetProperties(int.Parse(property.Key.ToString()), property.Value.ToString());
                        }

                        if (OnPropertiesUpdated != null)
                            OnPropertiesUpdated(CurrentRoomProperties);
                    }
                    break;
                // Joins and leaves both re-request actor and room properties instead of patching
                // Actors from the event.
                case (byte)Cangkulan.Photon.Enums.EventCode.Join:
                    HandleJoinEvent(eventData);
                    break;
                case (byte)Cangkulan.Photon.Enums.EventCode.Leave:
                    HandleLeaveEvent(eventData);
                    break;
                case (byte)Cangkulan.Photon.Enums.EventCode.RoomList:
                    HandleRoomList(eventData);
                    break;
                case (byte)Cangkulan.Photon.Enums.EventCode.RoomUpdateList:
                    HandleRoomUpdatedList(eventData);
                    break;
            }
        }

		/// <summary>
		/// Handle status code from server
		/// </summary>
		/// <param name="statusCode">Status code.</param>
		private void OnStatusChanged(StatusCode statusCode)
        {
			switch (statusCode)
			{
				// After connecting, the client first asks for its own profile with the stored
				// session id and then, if IsAutoJoinLobby is set, joins the lobby, which needs the
				// state already set to Connected.
				case StatusCode.Connect:
                    State = NetworkState.Connected;
                    GetPlayerInfo(_sessionID);
                    if(IsAutoJoinLobby)
                        JoinLobby();
					break;
				// Any disconnect, requested or not, ends in Disconnected, which lets Connect be
				// called again.
				case StatusCode.Disconnect:
                    State = NetworkState.Disconnected;
					break;
			}
		}

		/// <summary>
		/// Operation response detector
		/// </summary>
		/// <param name="operationResponse">Operation response.</param>
        private void OnOperationResponse(OperationResponse operationResponse)
        {
            // A return code of -1 marks a failed request. CantSendEmote is excluded here so its
            // error reply reaches its own case in the switch below.
            if (operationResponse.ReturnCode == -1 && operationResponse.OperationCode != (byte)Cangkulan.Photon.Enums.OperationCode.CantSendEmote)
            {
                // Failures whose debug message contains "Unknown" are only logged as warnings, and
                // processing then continues into the switch as if the request had succeeded.
                if (!operationResponse.DebugMessage.Contains("Unknown"))
                {
                    _networkClient.DebugReturn(DebugLevel.ERROR, operationResponse.DebugMessage);
                    // A failed join puts the state back to the lobby and tells the UI. Every other
                    // error outside the lobby and a game restores the state held before the last
                    // change and then leaves the room.
                    if (operationResponse.OperationCode == (byte)Cangkulan.Photon.Enums.OperationCode.JoinGame)
                    {
                        State = NetworkState.OnLobby;

                        if (OnCantJoinRoom != null)
                            OnCantJoinRoom();
                    }
                    else if(State != NetworkState.OnGame && State != NetworkState.OnLobby)
                    {
                        // Example: from OnLobby, CreateGame sets JoinGame and _currentState
                        // becomes OnLobby. A different request failing now restores OnLobby, then
                        // LeaveRoom moves to LeaveGame and the LeaveGame reply returns to OnLobby.
                        State = _currentState;
                        LeaveRoom();
                    }
                    return;
                }
                else
                {
                    _networkClient.DebugReturn(DebugLevel.WARNING, operationResponse.DebugMessage);
                }
            }
            else
            {
                _networkClient.DebugReturn(DebugLevel.ALL, "Server Responsed: " + operationResponse.OperationCode);
            }

            switch (operationResponse.OperationCode)
            {
                case (byte)Cangkulan.Photon.Enums.OperationCode.Popup:
                    HandlePopup(operationResponse);
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.JoinGame:
                    // Stores the actor number the server assigned before HandleJoin changes the
                    // state, so later actor replies can pick out this client's own entry.
                    MyActor.ActorNumber = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr];
                    HandleJoin();
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.LeaveGame:
					// Only a leave this client started returns to the lobby and clears room data.
					// A LeaveGame reply in any other state is ignored.
					switch (State)
					{
						case NetworkState.LeaveGame:
                            State = NetworkState.OnLobby;
							ClearData();
							break;
					}
                    break;
                case (byte)NetworkPeer.OperationCodeResponse.PreLoadedCard:
                    HandleUpdateCard(operationResponse);
                    break;
                case (byte)NetworkPeer.OperationCodeResponse.OpenCard:
                    HandleUpdateOpenCard(operationResponse);
                    break;
                case (byte)NetworkPeer.OperationCodeResponse.GetActorProperties:
                    // In the lobby this reply only triggers a further request for this client's
                    // name, gems and level.
                    if (State == NetworkState.OnLobby)
                    {
                        _networkPeer.OpGetPropertiesOfActor(new int[] { MyActor.ActorNumber },
                                                 new byte[] {
                        (byte)Cangkulan.Photon.Enums.ParameterCode.ActorName,
                        (byte)Cangkulan.Photon.Enums.ParameterCode.Gem,
                        (byte)Cangkulan.Photon.Enums.ParameterCode.Level,
		                         }, 0);
                    }
                    break;
                case (byte)NetworkPeer.OperationCodeResponse.GetPlayerProperties:
                    HandleGetPlayerProperties(operationResponse.Parameters);
                    break;
                case (byte)NetworkPeer.OperationCodeResponse.Ready:
                    HandlerSetReady(operationResponse);
                    break;
                // The can-start flag is read from the parameter coded OpenCard.
                case (byte)NetworkPeer.OperationCodeResponse.CanStartgame:
                    if (OnCanStartGameChanged != null)
                        OnCanStartGameChanged((bool)(operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.OpenCard]));
                    break;
                case (byte)NetworkPeer.OperationCodeResponse.StartGame:
                    // The server chooses the scene. Storing its name lets OnLevelWasLoaded
                    // recognise the scene once LoadLevel has finished.
                    _sceneName = operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Name].ToString();
                    Debug.Log("load level start game");
                    Application.LoadLevel(_sceneName);
                    break;
                case (byte)NetworkPeer.OperationCodeResponse.TurnActor:
                    HandleTurn(operationResponse);
                    break;
				case (byte)NetworkPeer.OperationCodeResponse.OtherPlayerCard:
                    // Handled in a coroutine that waits for the actor list to fill before looking
                    // up the actor.
                    StartCoroutine(HandleUpdateOtherCardEnumerator(operationResponse));
                    break;
				case (byte)NetworkPeer.OperationCodeResponse.DeckCardCountResult:
					// Computed before the event is raised, so listeners of OnDeckUpdated already
					// see the updated flag.
					_updateCardFromHand = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.DeckCount] == 0;
					if (OnDeckUpdated != null)
                        OnDeckUpdated((int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.DeckCount]);
					break;
				case (byte)Cangkulan.Photon.Enums.OperationCode.Chat:
                    HandleChat(operationResponse);
					break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.Emot:
                    HandleEmot(operationResponse);
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.QuickChat:
                    HandleQuickChat(operationResponse);
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.Search:
                    HandleSearch(operationResponse);
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.SetPlayerSeat:
                    HandleSetPlayerSeat(operationResponse);
                    break;
				case (byte)Cangkulan.Photon.Enums.OperationCode.KickPlayer:
					if (State == NetworkState.OnGame)
						LeaveRoom();
					break;
				case (byte)Cangkulan.Photon.Enums.OperationCode.ExchangeCard:
					if (OnExchangeCard != null)
						OnExchangeCard();
					break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.CantSendEmote:
                    {
                        string message = string.Empty;
                        // Finds the text for the error code in ErrorLibrary. If several entries
                        // match, the last one wins, and with no match the message stays empty.
                        foreach (var errorList in ErrorLibrary.Instance.ErrorCodeList)
                        {
                            if (errorList.ErrorCode == (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ErrorCode])
                            {
                                message = errorList.ErrorMessage;
                            }
                        }
                        Debug.LogWarning("Error Message: " + message);

                        // An error during a room join or matchmaking sends the client back through
                        // JoinLobby, which resets the state to JoinLobby and then OnLobby.
                        if(State == NetworkState.JoinGame || State == NetworkState.Matchmaking)
                        {
                            JoinLobby();
                        }

                        if (OnErrorPopup != null)
                            OnErrorPopup(message);
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.GetID:
                    HandleGetID(operationResponse);
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.Joker:
                    if (OnJokerChooseType != null)
                        OnJokerChooseType();
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.BuyBooster:
                    {
                        List<Card> cards = new List<Card>();
                        Hashtable cardsData = (Hashtable)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.OpenCardList];
                        foreach (DictionaryEntry item in cardsData)
                        {
                            // Each entry is a booster card whose key is its index and whose value
                            // is its effect boxed as int. The cards are added to MyActor's
                            // boosters without clearing earlier ones.
                            Card card = new Card(Card.CardNumber.Booster, Card.CardType.None);
                            card.SetEffect((Card.CardEffect)(int)item.Value);
                            card.CardIndex = (int)item.Key;
                            cards.Add(card);
                        }

                        MyActor.AddBoosterCard(cards);
                        break;
                    }
                case (byte)NetworkPeer.OperationCodeResponse.GameHasFinish:
                    HandleGameResult(operationResponse);
                    // After handling the result, the same operation code and parameters are sent
                    // back to the server unchanged.
                    _networkPeer.OpCustom(operationResponse.OperationCode, operationResponse.Parameters, true);
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.UseBooster:
                    {
                        int actorNumber = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Actornr];
                        ActorProperties actor = GetActor(actorNumber);

                        Card.CardEffect effect = (Card.CardEffect)(int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.EffectBooster];
                        bool use = (bool)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.IsUsingBooster];
                        // Updates the flag on the room-list actor, which throws if GetActor found
                        // no actor for the number.
                        actor.IsUsingBooster = use;

                        if(OnBoosterUse != null)
                        {
                            OnBoosterUse(actor, effect, use);
                        }
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.ExchangeCardWithActorNumber:
                    {
                        int actorNumber1 = (int)operationResponse.Parameters[(byte)79];
                        int actorNumber2 = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.TargetActorNumber];
                        ActorProperties actor1 = GetActor(actorNumber1);
                        ActorProperties actor2 = GetActor(actorNumber2);

                        if(OnExchangeCardEvent!= null)
                        {
                            OnExchangeCardEvent(actor1, actor2);
                        }
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.InvitingFacebookFriend:
                    {
                        var inviteBy = operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.InviteBy].ToString();
                        var invitedRoom = operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.RoomNumber].ToString();
                        var seatNumber = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.SeatIndex];
                        var roomName = operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.GameName].ToString();
                        var inviteByUserID = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.InviteUserID];
                        // Copies the inviter, room id, room name, seat and inviter's user id into
                        // a request, which AcceptInvitation, DeclineInvitation and
                        // JoinGame(InvitationRequest) take back.
                        InvitationRequest request = new InvitationRequest();
                        request.InviteBy = inviteBy;
                        request.InviteUserID = inviteByUserID;
                        request.SeatIndex = seatNumber;
                        request.RoomID = invitedRoom;
                        request.RoomName = roomName;

                        if (OnInvited != null)
                            OnInvited(request);

                        Debug.Log("Invited by " + inviteBy + " on room id: " + invitedRoom + " room name : " + roomName + " seat: " + seatNumber);
                        
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.AcceptInvitation:
                    if (OnInvitationAccepted != null)
                        OnInvitationAccepted();
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.DeclineInvitation:
					// A pending invitation flow that was declined releases the JoinGame state so
					// new room requests are accepted again.
					if (State == NetworkState.JoinGame)
					{
						State = NetworkState.OnLobby;
					}

                    if (OnInvitationDeclined != null)
                        OnInvitationDeclined();
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.RestartGame:
                    // IsPlaying is cleared before the event, so listeners and OnApplicationQuit
                    // see that no game is running.
                    IsPlaying = false;
                    if(OnGameServerRestarted != null)
                    {
                        OnGameServerRestarted();
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.GetOnlineFBFriend:
                    {
                        List<string> fbids = new List<string>();
                        // The ids come back in a hashtable whose values are collected in
                        // enumeration order.
                        Hashtable fbidsHash = operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.GetFacebookFriend] as Hashtable;
                        foreach (DictionaryEntry item in fbidsHash)
                        {
                            fbids.Add(item.Value.ToString());
                        }
                        if(OnGetFacebookFriendOnline != null)
                            OnGetFacebookFriendOnline(fbids.ToArray());
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.ChangeItem:
                    // The item type is unboxed as byte and the item id as int, matching how
                    // ChangeItem sent them.
                    Debug.Log("Use item: " + (ItemType)(byte)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemType] + " ID: " + (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemID]);

                    if(OnItemUse != null)
                    {
                        OnItemUse((int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemID], (ItemType)(byte)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemType]);
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.UpdateItem:
                    {
                        byte type = (byte)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemType];
                        int id = (int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemID];
                        // Updates MyActor's own item directly and raises no event.
                        MyActor.SetItem((ItemType)type, id);
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.UpdateRoomSettings:
                    Debug.Log((ItemType)(byte)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemType] + ": " + operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemID]);

                    if (OnCurrentRoomItem != null)
                    {
                        OnCurrentRoomItem((int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemID], (ItemType)(byte)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.ItemType]);
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.CurrentRound:
                    if(OnCurrentRound != null)
                    {
                        OnCurrentRound((int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Round]);
                    }
                    break;
                case (byte)Cangkulan.Photon.Enums.OperationCode.Botype:
                    if(OnBotTypeChanged != null)
                    {
                        OnBotTypeChanged((BotType)(int)operationResponse.Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Botype]);
                    }
                    break;
			}
		}
       
		/// <summary>
		/// Polls every tenth of a second until Actors holds at least four entries, then handles the
		/// card update. It has no timeout and ends only when that count is reached or the
		/// GameObject is destroyed or deactivated.
		/// </summary>
		private IEnumerator HandleUpdateOtherCardEnumerator(OperationResponse operationResponse)
		{
            while(CurrentRoomProperties.Actors.Count < 4)
            {
                yield return new WaitForSeconds(.1f);
            }
            Debug.LogWarning("Update Other Card");
            HandleUpdateOtherCard(operationResponse);
		}
		
		#endregion
        /// <summary>
        /// Disconnects on quit only when no game is running.
        /// </summary>
        void OnApplicationQuit()
        {
			if (!IsPlaying)
            Disconnect();
        }

        /// <summary>
        /// Scene name shared by StartTheGame, the StartGame reply and OnLevelWasLoaded. While
        /// empty, no loaded scene counts as the game scene.
        /// </summary>
        string _sceneName = string.Empty;
	}
}
