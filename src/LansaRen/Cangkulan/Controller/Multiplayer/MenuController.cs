/*
 * Drives the multiplayer main menu, lobby and room screens of a Unity scene. It subscribes to
 * NetworkController events and turns most room events into coroutines queued on _listEvent.
 * UpdateViewWatcher runs those coroutines one at a time, and only after MyIndex and OwnerIndex
 * have both been resolved. Seat views are placed relative to the local player's seat through
 * GetViewIndexBaseDataIndex, so the local player always lands in view slot 0. Invitations, the
 * friend list, rejoin attempts bounded by TimeoutManager, and reward polling share this object,
 * and InitDataRoom must run before a room's events are handled because it resets the index
 * sentinels, clears the queue and restarts the watcher.
 */
using LansaRen.Cangkulan.Controller.HttpRequest;
using LansaRen.Cangkulan.Controller.Multiplayer;
using LansaRen.Cangkulan.Controller.Menu;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.Model.Multiplayer;
using LansaRen.Cangkulan.View;
using LansaRen.Cangkulan.View.Multiplayer;
using LansaRen.PHPServerConn.HttpRequest.User;
using static CangkulanServer.Game.Card;
using Cangkulan.Controller;
using CodeStage.AntiCheat.ObscuredTypes;
using SellaVan.Core.Util;
using SellaVan.PHPServerConn.Data;
using SellaVan.PHPServerConn.Manager;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InputField = UnityEngine.UI.InputField;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    /// <summary>
    /// Instance refers to the last MenuController whose Awake ran. The static ListRoom, IsBuyGem
    /// and IsRestartGame are not tied to this object, so a newly loaded menu can read values set
    /// before it existed.
    /// </summary>
    public class MenuController : MonoBehaviour
    {
        //game state variable
        private List<FriendList> _friendList = new List<FriendList>();
        /// <summary>
        /// Maps a friend's Facebook id to its position in _friendList. A profile picture callback
        /// carries only the id, and this lets it find the row to update. Both collections are
        /// cleared and rebuilt together in DoFriendListRequestInRoom.
        /// </summary>
        private Dictionary<string, int> _friendIndexDictionary = new Dictionary<string, int>();

        /// <summary>
        /// Taken from NetworkController.Instance in Start. Server requests made by this class go
        /// through this reference, and its events are attached in AttachNetworkControllerListener.
        /// </summary>
        private NetworkController _networkControllerClient;
        /// <summary>
        /// Holds pending view updates as coroutines. Handlers enqueue them instead of running them
        /// directly, so updates apply in arrival order and only after UpdateViewWatcher has
        /// resolved MyIndex and OwnerIndex. InitDataRoom clears the queue when a room is entered.
        /// </summary>
        private Queue<IEnumerator> _listEvent = new Queue<IEnumerator>();

        //managers
        public RoomViewManager RVManager;
        public ChatManager CManager;
        public BetAmountViewManager FilterBetViewManager;
        [SerializeField]
        private SelectBetRoomViewManager _selectBetViewManager;
        public EmoticonManager EmotManager;
        public QuickChatManager QuickChatManger;
        [SerializeField]
        private FriendListViewManager _friendListManager;
        [SerializeField]
        private InvitationManager _invitationManager;
        [SerializeField]
        private ShopManager _shopManager;
        [SerializeField]
        private LeaderboardManager _leaderboardManager;
        [SerializeField]
        private RewardListViewManager _rewardListViewManager;
        private FacebookProfilePictureLoader _facebookProfilePictureLoader;

        //room view
        public GameObject[] InfoPlayers;
        public GameObject[] ReadyStatus;
        public GameObject[] RoomOwnerSymbol;
        [SerializeField]
        private GameObject[] _useBoosterSymbol;
        public PlayerViewer[] PlayerView;
        public ChatViewer[] PlayerChatView;
        public Button ReadyOrStartButton;
        public Button BetButton;
        public Button[] InvitePlayerButton;
        public Button[] SitHereButton;
        public Button[] KickButton;
        public Button[] ProfileButton;
        public Text TextOnReadyOrStartButton;
        [SerializeField]
        private Text _gemLobbyInfo;
        public Texture2D EmptySlotImage;
        public Texture2D FillSlotImage;
        public InputField RoomNameSelected;
        public InputField PasswordSelected;
        public InputField FilterNameField;
        public GameObject ChatWindow;
        [SerializeField]
        private BuyBoosterCardViewer _buyBoosterViewer;
        [SerializeField]
        private MinBettingViewer _betLobbyFilterViewer;
        [SerializeField]
        private MinBettingViewer _betRoomSelectViewer;
        [SerializeField]
        private DailyRewardViewer _dailyRewardViewer;
        [SerializeField]
        private LevelupViewer _levelUpViewer;
        [SerializeField]
        private OtherProfileViewer _otherProfileViewer;
        [SerializeField]
        private GameResultMultiplayerViewer _gameResultViewer;

        //password popup
        public GameObject PasswordJoinPopup;
        public Text RoomNameOnPasswordPopup;
        public InputField PasswordFieldOnPasswordPopup;

        /// <summary>
        /// -2 means the owner has not been looked up yet, and -1 means a lookup did not find the
        /// owner in ListPlayer. A value of zero or more is a position in ListPlayer, not a seat
        /// number.
        /// </summary>
        private int _ownerIndex = -2;
        private string _roomId;
        private string _passwordRoom;
        /// <summary>
        /// Mirrors the server's ready flag for the local player. It is written by UpdateReadyView
        /// and reset by InitDataRoom. The Ready button sends its negation, so each press asks for
        /// the opposite of the last confirmed state.
        /// </summary>
        private bool _isReady;
        private bool _isInGameRoom;
        /// <summary>
        /// Set by AcceptInvitation and DeclineInvitation. ShowInvitation polls it, so
        /// InvitationWatcher shows no second invitation before the first one is answered.
        /// </summary>
        private bool _isConfirmInvitationDone;
        /// <summary>
        /// Set when accepting an invitation first requires leaving the current room. The OnLobby
        /// state that follows then sends the stored _acceptInvitationRequest to the server.
        /// </summary>
        private bool _isAcceptInvitation;
        /// <summary>
        /// Set by CreateRoom and cleared by JoinGame(string). UpdateViewWatcher reads and clears
        /// it, so the create-room analytics event is sent once, when the room view opens.
        /// </summary>
        private bool _isCreateRoom;
        private bool _isPlayerProfilePictureLoaded;
        /// <summary>
        /// Set when the friend list is requested outside the lobby. The OnLobby state that follows
        /// JoinLobby then starts the friend request instead of showing the lobby.
        /// </summary>
        private bool _isOpenFriendListMainMenu;
        /// <summary>
        /// True once the room's gem bet counts as chosen. While it is false, UpdateViewWatcher
        /// opens the bet selection panel for the owner.
        /// </summary>
        private bool _isGemAlreadySet = false;
        /// <summary>
        /// Limits FacebookProfilePictureLoader.RedefineDictionary to one call per room entry.
        /// UpdateViewWatcher clears it, and the first UpdateProfileView that follows sets it again.
        /// </summary>
        private bool _isRedifineProfilPicture = false;
        /// <summary>
        /// While false, the next OnRoomListUpdated calls SetFilterBet(0), which also redraws the
        /// room list. Later updates only store the rooms.
        /// </summary>
        private bool _hasRefreshRoom = false;
        /// <summary>
        /// Set when a ClientTimeout error ends a rejoin. OnGameResultUpdated uses it to still show
        /// the game result that arrives afterwards, then clears it.
        /// </summary>
        private bool _isTimeout;
        private bool _isRejoin;

        //claim reward
        private bool _isAcceptReward;
        /// <summary>
        /// Keeps RewardWatcher polling. The watcher clears it itself once its schedule runs out.
        /// </summary>
        private bool _isWatchReward;
        /// <summary>
        /// Set by OnRewardsUpdated and cleared by OpenRewardWindow. RewardWatcher waits for it
        /// before it starts polling.
        /// </summary>
        private bool _isRewardUpdated;

        /// <summary>
        /// The last network state this class acted on. Connecting, LeaveGame and Matchmaking do not
        /// write it, and OnLobby writes it in only some branches. OnReadyChanged,
        /// OnOtherActorUpdated and OnBoosterUse check this value instead of the live State.
        /// </summary>
        private NetworkController.NetworkState _prevState = NetworkController.NetworkState.Uninitialized;

        //game state data
        private int _myIndex = -2;
        /// <summary>
        /// The seat number the server reports for the local player. GetViewIndexBaseDataIndex and
        /// UpdateProfileView use it as the rotation base for seat-to-view mapping. It stays -2
        /// until the first UpdateProfileView or UpdateActorData for the local player.
        /// </summary>
        private int _mySeatIndex = -2;
        private int _requestProfilePictureCounter = 0;
        /// <summary>
        /// The seat an invitation from the friend list is meant for. -1 marks the list opened from
        /// the main menu, and in that case InviteFriend also closes the window.
        /// </summary>
        private int _seatIndex;
        private int _indexProfilePictureLoad;

        //room match data
        private int _maxBetInRoom;

        //filter match data
        public int FilterBetAmount;

        //match making data
        public string FilterName;

        //player data
        private ActorProperties[] _listPlayer;
        /// <summary>
        /// The room's players in the order the server sent them. MyIndex and OwnerIndex are
        /// positions in this array, while the SeatIndex of each entry decides where that player is
        /// drawn.
        /// </summary>
        public ActorProperties[] ListPlayer
        {
            get { return _listPlayer; }
            set
            {
                _listPlayer = value;
                Debug.Log("set list player " + _listPlayer.Length);
            }
        }
        /// <summary>
        /// -2 until PlayerOnGameRoom resolves it, and -1 when the local actor number was not in the
        /// list. Otherwise it is a position in ListPlayer.
        /// </summary>
        public int MyIndex
        {
            get { return _myIndex; }
            set { _myIndex = value; Debug.Log("set my index " + _myIndex); }
        }
        public int OwnerIndex
        {
            get { return _ownerIndex; }
            set { _ownerIndex = value; Debug.Log("set owner index " + _ownerIndex); }
        }
        public int MySeatIndex
        {
            get { return _mySeatIndex; }
            set { _mySeatIndex = value; Debug.Log("set my seat index " + _mySeatIndex); }
        }
        /// <summary>
        /// The seat count used for view rotation, seat loops and result sizing. Start sets it to 4,
        /// which matches the full-room limit in JoinGame(GameRoom).
        /// </summary>
        private int _playerNumber;
        public bool IsInGameRoom { get { return _isInGameRoom; } set { _isInGameRoom = value; } }
        /// <summary>
        /// BGM volume saved by ClaimReward before an ad mutes the music. It is restored when the ad
        /// or video closes, or when the claim fails.
        /// </summary>
        private float _tempVolumeBGM;

        //game invitation data
        private Queue<InvitationRequest> _listInvitation;

        //coroutine necessity data
        private IEnumerator _updateViewWatcher;
        private IEnumerator _inviteWatcher;
        /// <summary>
        /// The event coroutine UpdateViewWatcher dequeued last, kept so it can be logged.
        /// </summary>
        private IEnumerator _currentProcess;

        //accept invitation case
        private InvitationRequest _acceptInvitationRequest;

        /// <summary>
        /// Requests display names for friend ids. Its completion callback writes the names into
        /// _friendList by position.
        /// </summary>
        private FBUserNameRequest _fbUserNameRequest;

        private GameResult _gameResult;

        //reward system
        private RewardSystemManager _rewardManager;
        /// <summary>
        /// The reward picked in StartToClaim. OnRewardReadyToClaim opens its detail once the
        /// manager reports it can be claimed, and the ad callbacks read its Point.
        /// </summary>
        private RewardData _rewardWantToClaim;
        /// <summary>
        /// Asks the server for rewards already granted to the player. It is sent once from Start
        /// and then on RewardWatcher's schedule, and ShowReward displays the results.
        /// </summary>
        private GetRewardRequest _claimRewardRequest;

        /// <summary>
        /// Handle of the RewardWatcher started by name in OpenRewardWindow. CloseRewardWindow stops
        /// the coroutine through this handle.
        /// </summary>
        private Coroutine _rewardWathcerCoroutine;

        //menu controller static intance
        private static MenuController _instance;
        /// <summary>
        /// Set in Awake, so it points at the newest MenuController whose Awake has run.
        /// </summary>
        public static MenuController Instance { get { return _instance; } }

        private static bool _isBuyGem;
        /// <summary>
        /// Set from outside before this menu starts. Start opens shop tab 2 and clears it, but only
        /// when the player is connected.
        /// </summary>
        public static bool IsBuyGem { get { return _isBuyGem; } set { _isBuyGem = value; } }
        
        //login lobby
        private static GameRoom[] _listRoom;
        /// <summary>
        /// Kept static so the lobby room list built by OnRoomListUpdated stays available to
        /// FindRoomById and RefreshRoom. Each update replaces the whole array.
        /// </summary>
        public static GameRoom[] ListRoom { get { return _listRoom; } set { _listRoom = value; } }

        private static bool _isRestartGame;
        /// <summary>
        /// When this is set, Start rebuilds the room view from the network controller's current
        /// room instead of waiting for fresh events. Start clears it afterwards.
        /// </summary>
        public static bool IsRestartGame { get { return _isRestartGame; } set { _isRestartGame = value; } }

        /// <summary>
        /// Unity runs every Awake before any Start in a scene, so other objects' Start methods can
        /// already read Instance.
        /// </summary>
        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Wires the menu to the current connection. On a restart, it replays the current room
        /// through the same handlers the network would call, and it does this before
        /// AttachNetworkControllerListener attaches them.
        /// </summary>
        void Start()
        {
            Debug.Log("start controller");
            LoadingNotificationManager.Instance.CloseNotification();
            MyDataManager.Instance.UpdatePlayerInfo();
            _networkControllerClient = NetworkController.Instance;
            // Seeding _prevState with the live state lets the handlers that test _prevState, such
            // as OnReadyChanged, accept the replayed room events below.
            _prevState = _networkControllerClient.State;
            // There are four seats per table. The seat and view arrays are walked from 0 to 3
            // using this value.
            _playerNumber = 4;

            //init the game on restart state
            if (LoginManager.Instance.IsConnected && IsRestartGame)
            {
                // This is the restart path: the client is still connected and still in the room,
                // so the room view is rebuilt from the data the network controller already holds.
                Debug.Log("start init room ");

                // InitDataRoom must come first. It resets MyIndex and OwnerIndex to -2 and starts
                // UpdateViewWatcher, and the calls below feed that watcher through _listEvent.
                InitDataRoom();
                // Set after InitDataRoom, which clears it, so the bet panel stays closed for a
                // room whose bet was chosen before the game.
                _isGemAlreadySet = true;
                OnMyActorUpdated(_networkControllerClient.MyActor);
                // PlayerOnGameRoom sets ListPlayer and MyIndex. OnRoomOwnerChanged needs that list
                // to look up OwnerIndex, so these two calls must stay in this order.
                PlayerOnGameRoom(_networkControllerClient.CurrentRoomProperties.Actors.ToArray(), _networkControllerClient.MyActor);
                OnRoomOwnerChanged(_networkControllerClient.RoomOwner);
                OnPropertiesUpdated(_networkControllerClient.CurrentRoomProperties);

                int playerLength = ListPlayer.Length;
                // canStart becomes true as soon as one player is ready. For example, players [A
                // not ready, B ready] end with true.
                bool canStart = false;
                for (int i = 0; i < playerLength; i++)
                {
                    OnReadyChanged(ListPlayer[i], ListPlayer[i].IsReady);
                    if (!canStart && ListPlayer[i].IsReady)
                    {
                        canStart = true;
                    }
                }

                // Only the room owner's client applies the computed start state. Comparing actor
                // numbers does not depend on the index lookups.
                if (_networkControllerClient.MyActor.ActorNumber == _networkControllerClient.RoomOwner.ActorNumber)
                {
                    OnCanStartGameChanged(canStart);
                }

                InitBuyBoosterWindowView();
                // Moves from the main menu through the multiplayer menu into the room screen. This
                // is the same end screen UpdateViewWatcher opens for a normal join.
                MainMenuNavigation.Instance.MainToMultiPlayerMenu();
                MainMenuNavigation.Instance.MultiPlayerToCreateRoomMenu();

                Debug.Log("init room done");
            }

            // StartCoroutine runs InvitationWatcher up to its first yield, and that first run
            // creates the invitation queue. The watcher is therefore started before
            // AttachNetworkControllerListener lets OnInvited enqueue into it.
            _inviteWatcher = InvitationWatcher();
            StartCoroutine(_inviteWatcher);

            AttachNetworkControllerListener();

            _facebookProfilePictureLoader = FacebookProfilePictureLoader.Instance;
            // Picture loads for room players report back through this event. Each one is queued as
            // UpdateProfilPicture, so the seat redraw waits behind the other room events.
            _facebookProfilePictureLoader.OnProfilePictureLoaded += OnProfileImagePlayerOnRoomLoaded;

            _fbUserNameRequest = new FBUserNameRequest();
            _fbUserNameRequest.OnFBUserNameRequestComplete += OnFBUserNameRequestComplete;

            // These handlers are subscribed at most once per MenuController, and OnDestroy removes
            // the same ones. Interstitial close and video end share one handler, which restores
            // the music and shows the processing popup.
            if (_rewardManager == null)
            {
                _rewardManager = SingletonX<RewardSystemManager>.Instance;
                _rewardManager.OnRewardsUpdated += OnRewardsUpdated;
                _rewardManager.OnRewardReadyToClaim += OnRewardReadyToClaim;
                _rewardManager.OnRewardFailedToClaim += OnRewardFailedToClaim;
                _rewardManager.OnInterstitialClosed += OnInterstitialClosed;
                _rewardManager.OnVideoEnded += OnInterstitialClosed;
                // The reward manager claims rewards for the local actor's user id, which is read
                // from the network controller here.
                _rewardManager.UserId = _networkControllerClient.MyActor.UserID;
            }

            // The reward list view calls StartToClaim when the player picks a reward. It calls
            // ClaimReward through its ready-to-claim action.
            _rewardListViewManager.ReadyToClaimRewardAction = ClaimReward;
            _rewardListViewManager.StartToClaimAction = StartToClaim;

            _claimRewardRequest = new GetRewardRequest();
            _claimRewardRequest.OnClaimRewardRequestComplete = OnClaimRewardRequestComplete;

            // The chat, emoticon and quick chat panels only hold these delegates, so they send
            // straight to the network controller without referring to it.
            EmotManager.SendEmoticonAction = _networkControllerClient.SendEmot;
            CManager.SendChatAction = _networkControllerClient.SendChat;
            QuickChatManger.SendQuickChatAction = _networkControllerClient.SendQuickChat;
            FilterBetViewManager.BetViewAction = SetFilterBet;
            _selectBetViewManager.SelectBetAction = SetSelectBet;
            RVManager.JoinGameAction = JoinGame;

            // On a restart, the level-up screen is left to UpdateViewWatcher, which calls LevelUp
            // after the room view opens.
            if (GameManager.IsLevelup && !IsRestartGame)
            {
                LevelUp();
            }

            // Cleared only after the checks above have read it.
            if (IsRestartGame)
            {
                Debug.Log("refresh properties");
                IsRestartGame = false;
            }

            if (BGMManager.Instance != null)
            {
                BGMManager.Instance.PlaySound(BGM.Title);
            }

            // PlayerPrefs persists between sessions, so the instruction window opens only while
            // the key is absent, and the key is written right after.
            if (!PlayerPrefs.HasKey("FirstLogin"))
            {
                Debug.Log("open instruction");
                OpenInstructionWindow();
                PlayerPrefs.SetInt("FirstLogin", 1);
                PlayerPrefs.Save();
            }

            if (LoginManager.Instance.IsConnected)
            {
                // The daily reward flag is cleared here, so reopening the menu does not show the
                // reward window a second time.
                if (LoginManager.Instance.IsGetDailyLoginReward)
                {
                    LoginManager.Instance.IsGetDailyLoginReward = false;
                    _dailyRewardViewer.UpdateView(LoginManager.Instance.IndexReward);
                    MainMenuNavigation.Instance.OpenDailyLoginRewardWindow();
                }

                // The rejoin check runs once. IsMustCheckInGameStatus is cleared before
                // IsPlayerStillInGame is read, and a player still in a game is sent into
                // FirstTimeRejoin.
                if (PlayerPrefs.HasKey("InGame"))
                {
                    Debug.LogFormat("Ingame key exist, IsMustCheckInGameStatus : {0}",MyDataManager.Instance.IsMustCheckInGameStatus);
                    if (MyDataManager.Instance.IsMustCheckInGameStatus)
                    {
                        MyDataManager.Instance.IsMustCheckInGameStatus = false;

                        Debug.Log("status rejoin " + MyDataManager.Instance.IsPlayerStillInGame);

                        if (MyDataManager.Instance.IsPlayerStillInGame)
                        {
                            FirstTimeRejoin();
                        }
                    }

                }

                if (_isBuyGem)
                {
                    OpenShopWindow(2);
                    _isBuyGem = false;
                }
            }

            // If the client is offline while the network controller still reports a game in
            // progress, the rejoin popup lets the player choose Rejoin or CancelRejoin.
            if(!LoginManager.Instance.IsConnected && _networkControllerClient.IsPlaying)
            {
                ShowRejoinPopup();
            }

            // Asks once at startup for rewards granted since the last check.
            // OnClaimRewardRequestComplete shows any that come back.
            _claimRewardRequest.SendRequest();
        }

        /// <summary>
        /// Removes each subscription made in Start and stops both watcher coroutines. Without this,
        /// events raised later by the shared controllers would reach this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            Debug.Log("on destroy game object");
            DeattachNetworkControllerListener();

            // OnCantJoinRoom is attached by FirstTimeRejoin, and RejoinDoneAction, OnCantJoinRoom
            // and UpdateViewWatcher detach it. It is therefore only removed here while a rejoin is
            // still running.
            if (GameManager.IsRejoin)
            {
                Debug.Log("unsubscribe OnCantJoinRoom");
                _networkControllerClient.OnCantJoinRoom -= OnCantJoinRoom;
            }

            _facebookProfilePictureLoader.OnProfilePictureLoaded -= OnProfileImagePlayerOnRoomLoaded;

            _fbUserNameRequest.OnFBUserNameRequestComplete -= OnFBUserNameRequestComplete;

            if (_updateViewWatcher != null)
            {
                StopCoroutine(_updateViewWatcher);
                _updateViewWatcher = null;
            }

            if (_inviteWatcher != null)
            {
                StopCoroutine(_inviteWatcher);
                _inviteWatcher = null;
            }

            if (_rewardManager != null)
            {
                _rewardManager.OnRewardsUpdated -= OnRewardsUpdated;
                _rewardManager.OnRewardReadyToClaim -= OnRewardReadyToClaim;
                _rewardManager.OnRewardFailedToClaim -= OnRewardFailedToClaim;
                _rewardManager.OnInterstitialClosed -= OnInterstitialClosed;
                _rewardManager.OnVideoEnded -= OnInterstitialClosed;
            }
        }

        /// <summary>
        /// Each handler attached here has a matching removal in DeattachNetworkControllerListener.
        /// An event added to only one of the two lists would leave a handler on a destroyed object.
        /// </summary>
        private void AttachNetworkControllerListener()
        {
            _networkControllerClient.OnStateChanged += OnStateChanged;
            _networkControllerClient.OnMyActorUpdated += OnMyActorUpdated;
            _networkControllerClient.PlayerOnGameRoom += PlayerOnGameRoom;
            _networkControllerClient.OnReadyChanged += OnReadyChanged;
            _networkControllerClient.OnCanStartGameChanged += OnCanStartGameChanged;
            _networkControllerClient.OnRoomListUpdated += OnRoomListUpdated;
            _networkControllerClient.OnRoomOwnerChanged += OnRoomOwnerChanged;
            _networkControllerClient.OnPropertiesUpdated += OnPropertiesUpdated;
            _networkControllerClient.OnSearchFound += OnSearchFound;
            _networkControllerClient.OnErrorPopup += OnErrorPopup;
            _networkControllerClient.OnOtherActorUpdated += OnOtherActorUpdated;
            _networkControllerClient.OnChatUpdated += OnChatUpdated;
            _networkControllerClient.OnEmoticonUpdated += OnEmoticonUpdated;
            _networkControllerClient.OnQuickChatUpdated += OnQuickChatUpdated;
            _networkControllerClient.OnPopupError += OnPopupError;
            _networkControllerClient.OnBoosterUse += OnBoosterUse;
            _networkControllerClient.OnInvited += OnInvited;
            _networkControllerClient.OnInvitationAccepted += OnInvitationAccepted;
            _networkControllerClient.OnInvitationDeclined += OnInvitationDeclined;
            _networkControllerClient.OnGetFacebookFriendOnline += OnGetFacebookFriendOnline;
            _networkControllerClient.OnCurrentRoomItem += OnCurrentRoomItem;

            _networkControllerClient.OnGameResultUpdated += OnGameResultUpdated;
        }
        private void DeattachNetworkControllerListener()
        {
            Debug.Log("DeattachNetworkControllerListener");
            _networkControllerClient.OnStateChanged -= OnStateChanged;
            _networkControllerClient.OnMyActorUpdated -= OnMyActorUpdated;
            _networkControllerClient.PlayerOnGameRoom -= PlayerOnGameRoom;
            _networkControllerClient.OnReadyChanged -= OnReadyChanged;
            _networkControllerClient.OnCanStartGameChanged -= OnCanStartGameChanged;
            _networkControllerClient.OnRoomListUpdated -= OnRoomListUpdated;
            _networkControllerClient.OnRoomOwnerChanged -= OnRoomOwnerChanged;
            _networkControllerClient.OnPropertiesUpdated -= OnPropertiesUpdated;
            _networkControllerClient.OnSearchFound -= OnSearchFound;
            _networkControllerClient.OnErrorPopup -= OnErrorPopup;
            _networkControllerClient.OnOtherActorUpdated -= OnOtherActorUpdated;
            _networkControllerClient.OnChatUpdated -= OnChatUpdated;
            _networkControllerClient.OnEmoticonUpdated -= OnEmoticonUpdated;
            _networkControllerClient.OnQuickChatUpdated -= OnQuickChatUpdated;
            _networkControllerClient.OnPopupError -= OnPopupError;
            _networkControllerClient.OnBoosterUse -= OnBoosterUse;
            _networkControllerClient.OnInvited -= OnInvited;
            _networkControllerClient.OnInvitationAccepted -= OnInvitationAccepted;
            _networkControllerClient.OnInvitationDeclined -= OnInvitationDeclined;
            _networkControllerClient.OnGetFacebookFriendOnline -= OnGetFacebookFriendOnline;
            _networkControllerClient.OnCurrentRoomItem -= OnCurrentRoomItem;

            _networkControllerClient.OnGameResultUpdated -= OnGameResultUpdated;
        }

        /// <summary>
        /// Maps network state changes to menu navigation and updates _prevState. While
        /// GameManager.IsRejoin is set, most navigation and loading-popup changes are held back, so
        /// the rejoin flow decides what is on screen.
        /// </summary>
        private void OnStateChanged(NetworkController.NetworkState state)
        {
            switch (state)
            {
                case NetworkController.NetworkState.Connecting:
                    break;
                case NetworkController.NetworkState.Connected:
                    Debug.LogFormat("state : {0}, isRejoin {1}",state,GameManager.IsRejoin);
                    _prevState = NetworkController.NetworkState.Connected;
                    if (!GameManager.IsRejoin)
                    {
                        LoadingNotificationManager.Instance.CloseNotification();
                    }
                    break;
                case NetworkController.NetworkState.LeaveLobby:
                    // Leaving the lobby returns the player to the main menu, unless a rejoin is in
                    // progress.
                    _prevState = NetworkController.NetworkState.LeaveLobby;
                    if (!GameManager.IsRejoin)
                    {
                        MainMenuNavigation.Instance.MultiPlayerToMainMenu();
                    }
                    break;
                case NetworkController.NetworkState.OnLobby:
                    if (!GameManager.IsRejoin)
                    {
                        Debug.Log("OnLobby _isOpenFriendListMainMenu : " + _isOpenFriendListMainMenu);
                        // A friend-list request made outside the lobby waited for this state. It
                        // takes priority over showing the lobby.
                        if (_isOpenFriendListMainMenu)
                        {
                            _isOpenFriendListMainMenu = false;
                            DoRequestFirendListMainMenu();
                        }
                        else
                        {
                            NetworkController.NetworkState prevState = _prevState;
                            // An invitation accepted from inside a room arrives here after
                            // LeaveRoom, and the stored request is sent now that the client is
                            // back in the lobby. In that branch _prevState is left as it was.
                            if (_isAcceptInvitation)
                            {
                                if (_acceptInvitationRequest != null)
                                {
                                    _networkControllerClient.AcceptInvitation(_acceptInvitationRequest);
                                }
                                else
                                {
                                    UpdateLobbyView();
                                    _prevState = NetworkController.NetworkState.OnLobby;
                                }
                            }
                            else
                            {
                                UpdateLobbyView();
                                _prevState = NetworkController.NetworkState.OnLobby;
                            }

                            // The analytics branch reads the state that held before this call,
                            // as _prevState may have been set to OnLobby above.
                            if(prevState == NetworkController.NetworkState.Connected || prevState == NetworkController.NetworkState.LeaveLobby)
                            {
                                // A previous state of Connected or LeaveLobby means the player has
                                // just arrived in the lobby. A previous state of OnGame means they
                                // have just left a room.
                                CangkulanAnalytics.SendJoinLobbyAnalytics();
                            }else if(prevState == NetworkController.NetworkState.OnGame)
                            {
                                CangkulanAnalytics.SendLeaveRoomAnalytics();
                            }
                        }
                    }

                    break;
                case NetworkController.NetworkState.JoinGame:
                    _prevState = NetworkController.NetworkState.JoinGame;
                    // Entering a room resets the room state and restarts UpdateViewWatcher before
                    // the room's player, owner and property events arrive.
                    InitDataRoom();
                    if (!GameManager.IsRejoin)
                    {
                        Debug.Log("start update view watcher");
                        // UpdateViewWatcher closes this waiting notification once the room view
                        // opens.
                        LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                    }
                    break;
                case NetworkController.NetworkState.OnGame:
                    _prevState = NetworkController.NetworkState.OnGame;
                    Debug.Log("on game");
                    break;
                case NetworkController.NetworkState.LeaveGame:
                    break;
                case NetworkController.NetworkState.Matchmaking:
                    // Matchmaking prepares the room state ahead of the join in the same way,
                    // except during a rejoin.
                    if (!GameManager.IsRejoin)
                    {
                        InitDataRoom();
                    }
                    break;
                case NetworkController.NetworkState.Disconnecting:
                    _prevState = NetworkController.NetworkState.Disconnecting;
                    break;
                case NetworkController.NetworkState.Disconnected:
                    Debug.LogFormat("disconnected {0}", GameManager.IsRejoin);
                    _prevState = NetworkController.NetworkState.Disconnected;
                    // A disconnect outside a rejoin sends the player back to the main menu. During
                    // a rejoin, WatchRejoinTimeout reacts to the disconnect instead.
                    if (!GameManager.IsRejoin)
                    {
                        MainMenuNavigation.Instance.MultiPlayerToMainMenu();
                    }
                    break;
            }
        }

        /// <summary>
        /// Receives the full player list of the room, and only acts while the client is joining or
        /// in a game. The first call in a room resolves MyIndex, and every later call only queues a
        /// redraw.
        /// </summary>
        private void PlayerOnGameRoom(ActorProperties[] listPlayer, MyActorProperties myProperties)
        {
            Debug.Log("player on game room");

            if (_networkControllerClient.State == NetworkController.NetworkState.JoinGame || _networkControllerClient.State == NetworkController.NetworkState.OnGame)
            {
                if (listPlayer != null)
                {
                    if (myProperties != null)
                    {
                        Debug.Log("player on game room (" + listPlayer.Length + ", " + myProperties.ActorNumber + ")");

                        //find player index in it's room
                        if (MyIndex == -2)
                        {
                            Debug.Log("my index set player on game room");
                            // MyIndex is the local actor's position in listPlayer, not its seat.
                            // For example, actor numbers [7, 3, 12] with local actor 3 give
                            // MyIndex 1.
                            MyIndex = FindPlayerIndexByActorNumber(listPlayer, myProperties.ActorNumber);
                            ListPlayer = listPlayer;

                            if (MyIndex != -1)
                            {
                                _listEvent.Enqueue(UpdateProfileView(listPlayer, myProperties));
                                Debug.Log("my index " + MyIndex);
                            }
                            else
                            {
                                // Resetting to -2 lets the next PlayerOnGameRoom call try the
                                // lookup again instead of queuing redraws for an unknown player.
                                MyIndex = -2;
                                Debug.LogError("actor : " + myProperties.ActorNumber + " not found, player on game room");
                            }
                        }
                        else
                        {
                            _listEvent.Enqueue(UpdateProfileView(listPlayer, myProperties));
                        }
                    }
                    else
                    {
                        Debug.LogError("actor null player on game room");
                    }
                }
                else
                {
                    Debug.LogError("list player null, player on game room");
                }
            }
        }

        /// <summary>
        /// Uses _prevState rather than the live State. During Start's restart replay, it therefore
        /// follows the state captured at the top of Start.
        /// </summary>
        public void OnReadyChanged(ActorProperties readyPlayer, bool ready)
        {
            Debug.Log("on ready change");

            if (_prevState == NetworkController.NetworkState.JoinGame || _prevState == NetworkController.NetworkState.OnGame)
            {
                if (readyPlayer != null)
                {
                    _listEvent.Enqueue(UpdateReadyView(readyPlayer, ready));
                }
                else
                {
                    Debug.LogError("actor null onready change");
                }
            }
        }

        /// <summary>
        /// Queued like the other room events, so it is applied after UpdateChangeOwnerView has set
        /// up the owner's button, which starts out non-interactable.
        /// </summary>
        public void OnCanStartGameChanged(bool canStartGame)
        {
            Debug.Log("on can start game changed");

            _listEvent.Enqueue(UpdateStartButton(canStartGame));
        }

        /// <summary>
        /// Replaces the static room list with one GameRoom per Room, in the order received. The
        /// lobby is redrawn from it on the first update after _hasRefreshRoom was cleared, and
        /// otherwise only when the filter changes.
        /// </summary>
        public void OnRoomListUpdated(Room[] rooms)
        {
            int roomLength = rooms.Length;
            _listRoom = new GameRoom[roomLength];
            Debug.Log("update room " + roomLength);
            for (int i = 0; i < roomLength; i++)
            {
                Room tempRoom = rooms[i];
                GameRoom newRoom = new GameRoom(tempRoom);
                _listRoom[i] = newRoom;
            }

            if (!_hasRefreshRoom)
            {
                SetFilterBet(0);
                _hasRefreshRoom = true;
            }
        }

        /// <summary>
        /// Finds the sender's position in ListPlayer, then rotates that player's seat into a view
        /// slot. The bubble therefore appears beside the sender's avatar as the local player sees
        /// the table.
        /// </summary>
        public void OnChatUpdated(int actorNumber, string message)
        {
            Debug.Log("on chat update");

            int playerIndex = FindPlayerIndexByActorNumber(ListPlayer, actorNumber);

            if (MyIndex != -1 && playerIndex != -1)
            {
                int indexView = GetViewIndexBaseDataIndex(ListPlayer[playerIndex].SeatIndex);
                StartCoroutine(PlayerChatView[indexView].ShowChat(message));
            }
            else
            {
                Debug.LogError("player index not set on chat update");
            }
        }

        /// <summary>
        /// Same path as OnChatUpdated, showing the code's emoticon in the sender's chat bubble.
        /// </summary>
        public void OnEmoticonUpdated(int actorNumber, Assets.Scripts.Connectors.Operations.EmotCode code)
        {
            Debug.Log("on emoticon update");

            int playerIndex = FindPlayerIndexByActorNumber(ListPlayer, actorNumber);

            if (MyIndex != -1 && playerIndex != -1)
            {
                int indexView = GetViewIndexBaseDataIndex(ListPlayer[playerIndex].SeatIndex);
                StartCoroutine(PlayerChatView[indexView].ShowChat(code.Emoticon));
            }
            else
            {
                Debug.LogError("player index not set on emoticon update");
            }
        }

        /// <summary>
        /// Same path as OnChatUpdated, showing the quick chat text carried by the code.
        /// </summary>
        public void OnQuickChatUpdated(int actorNumber, Assets.Scripts.Connectors.Operations.QuickChatCode code)
        {
            Debug.Log("on quickchat update");

            int playerIndex = FindPlayerIndexByActorNumber(ListPlayer, actorNumber);

            if (MyIndex != -1 && playerIndex != -1)
            {
                int indexView = GetViewIndexBaseDataIndex(ListPlayer[playerIndex].SeatIndex);
                StartCoroutine(PlayerChatView[indexView].ShowChat(code.QuickChat));
            }
            else
            {
                Debug.LogError("player index not set on quickchat update");
            }
        }

        /// <summary>
        /// Resolves OwnerIndex the first time in a room, which UpdateViewWatcher needs before it
        /// can open the room view. Later owner changes only queue UpdateChangeOwnerView, which
        /// looks the index up again.
        /// </summary>
        private void OnRoomOwnerChanged(ActorProperties newOwner)
        {
            Debug.Log("on room owner changed");

            if (_networkControllerClient.State == NetworkController.NetworkState.JoinGame || _networkControllerClient.State == NetworkController.NetworkState.OnGame)
            {
                if (newOwner != null)
                {
                    if (OwnerIndex == -2)
                    {

                        //find owner index in it's room
                        OwnerIndex = FindPlayerIndexByActorNumber(ListPlayer, newOwner.ActorNumber);

                        // The lookup uses the ListPlayer set by PlayerOnGameRoom. When it returns
                        // -1, that value is kept and no redraw is queued.
                        if (OwnerIndex != -1)
                        {
                            Debug.Log("actor : " + newOwner.ActorNumber + " on room owner change not found");
                            _listEvent.Enqueue(UpdateChangeOwnerView(newOwner));
                        }
                        else
                        {
                            Debug.LogError("actor : " + newOwner.ActorNumber + " not found on room owner changed");
                        }
                    }
                    else
                    {
                        _listEvent.Enqueue(UpdateChangeOwnerView(newOwner));
                    }
                }
                else
                {
                    Debug.LogError("on room owner changed new owner null");
                }
            }
        }

        /// <summary>
        /// Room name, bet and password changes are queued, so they are applied after the room view
        /// opens and in order with the other room events.
        /// </summary>
        private void OnPropertiesUpdated(RoomProperties roomProperties)
        {
            Debug.Log("on properties update");

            if (_networkControllerClient.State == NetworkController.NetworkState.JoinGame || _networkControllerClient.State == NetworkController.NetworkState.OnGame)
            {
                if (roomProperties != null)
                {
                    _listEvent.Enqueue(UpdateRoomProperties(roomProperties));
                }
                else
                {
                    Debug.LogError("on properties updated roomproperties not found");
                }
            }
        }

        /// <summary>
        /// The error arrives as a string and is compared with the name of the ClientTimeout error
        /// code. A timeout during a rejoin ends the rejoin and sets _isTimeout. A timeout outside a
        /// rejoin is only logged, and any other error is shown to the player.
        /// </summary>
        public void OnErrorPopup(string error)
        {
            Debug.LogError("on error popup : " + error);
            LoadingNotificationManager.Instance.CloseNotification();

            if (CangkulanServer.Operations.ErrorCode.ClientTimeout.ToString() == error)
            {
                if (GameManager.IsRejoin)
                {
                    _isTimeout = true;
                    GameManager.IsRejoin = false;
                    RejoinDoneAction();
                    WarningNotificationManager.Instance.ShowNotification("Rejoin gagal, game telah selesai");
                }
            }
            else
            {
                WarningNotificationManager.Instance.ShowNotification("on error popup : " + error);
            }
        }

        /// <summary>
        /// A search hit goes through the same gem, playing, full and password checks as picking a
        /// room from the lobby list.
        /// </summary>
        public void OnSearchFound(Room room)
        {
            GameRoom roomTemp = new GameRoom(room);

            JoinGame(roomTemp);
        }

        /// <summary>
        /// In a room, this queues a data refresh. While a rejoin is running and the connection
        /// reports Connected, this update is where JoinLobby is sent to continue the rejoin.
        /// </summary>
        public void OnMyActorUpdated(ActorProperties actor)
        {
            Debug.Log("on my actor updated ");

            if (_networkControllerClient.State == NetworkController.NetworkState.JoinGame || _networkControllerClient.State == NetworkController.NetworkState.OnGame)
            {
                if (actor != null)
                {
                    _listEvent.Enqueue(UpdateActorData(actor));
                }
                else
                {
                    Debug.LogError("actor null on my actor updated");
                }
            }
            else if(GameManager.IsRejoin && _networkControllerClient.State == NetworkController.NetworkState.Connected)
            {
                Debug.Log("connected, send join lobby");
                _networkControllerClient.JoinLobby();
            }
            
        }

        /// <summary>
        /// Works like OnMyActorUpdated but is gated on _prevState. Both queue UpdateActorData,
        /// which updates whichever player in ListPlayer matches the actor number.
        /// </summary>
        public void OnOtherActorUpdated(ActorProperties actor)
        {
            Debug.Log("on other actor updated ");

            if (_prevState == NetworkController.NetworkState.JoinGame || _prevState == NetworkController.NetworkState.OnGame)
            {
                if (actor != null)
                {
                    _listEvent.Enqueue(UpdateActorData(actor));
                }
                else
                {
                    Debug.LogError("actor null on my other actor updated");
                }
            }
        }

        /// <summary>
        /// The popup type is only logged, and every type is shown as the same warning.
        /// </summary>
        private void OnPopupError(string message, PopupType type)
        {
            Debug.Log("type : " + type.ToString());
            LoadingNotificationManager.Instance.CloseNotification();
            WarningNotificationManager.Instance.ShowNotification(message);
        }

        /// <summary>
        /// Queued so the booster icon is set only after the seat views have been drawn.
        /// </summary>
        private void OnBoosterUse(ActorProperties actor, CardEffect cardEffect, bool status)
        {
            Debug.Log("on booster use");

            if (_prevState == NetworkController.NetworkState.JoinGame || _prevState == NetworkController.NetworkState.OnGame)
            {
                if (actor != null)
                {
                    _listEvent.Enqueue(UpdateBoosterUseView(actor, cardEffect, status));
                }
                else
                {
                    Debug.LogError("actor null on booster use");
                }
            }
        }

        /// <summary>
        /// Invitations are not shown here. InvitationWatcher takes them from the queue one at a
        /// time.
        /// </summary>
        private void OnInvited(InvitationRequest request)
        {
            Debug.Log("invitation request came from : " + request.InviteBy);
            _listInvitation.Enqueue(request);
        }

        /// <summary>
        /// Closes the friend list window when the network reports an accepted invitation.
        /// </summary>
        private void OnInvitationAccepted()
        {
            CloseFriendListWindow();
        }

        private void OnInvitationDeclined()
        {
        }

        /// <summary>
        /// The room's item choices are queued and then stored in GameManager.
        /// </summary>
        private void OnCurrentRoomItem(int indexItem, ItemType type)
        {
            Debug.Log("on current room item index : " + indexItem + ", type : " + type.ToString());
            _listEvent.Enqueue(UpdateCurrentRoomItem(indexItem, type));
        }

        /// <summary>
        /// The handler removes itself, ends the rejoin through RejoinDoneAction and tells the
        /// player the rejoin failed.
        /// </summary>
        private void OnCantJoinRoom()
        {
            Debug.Log("OnCantJoinRoom");
            Debug.Log("unsubscribe OnCantJoinRoom");
            _networkControllerClient.OnCantJoinRoom -= OnCantJoinRoom;
            RejoinDoneAction();
            WarningNotificationManager.Instance.ShowNotification("Rejoin gagal, game telah selesai");
        }

        /// <summary>
        /// Shows a game result in two cases. One is while a rejoin is still running, which this
        /// then ends. The other is after a ClientTimeout ended the rejoin and set _isTimeout. Saved
        /// profile pictures are loaded first, so ConvertGameResultData can fill in the avatars.
        /// </summary>
        private void OnGameResultUpdated(GameResult result)
        {
            Debug.Log("on game result updated");
            if (result != null)
            {

                if (GameManager.IsRejoin)
                {
                    _facebookProfilePictureLoader.LoadSavedPicture();
                    _gameResultViewer.UpdateView(ConvertGameResultData(result));
                    RejoinDoneAction();
                }
                else if (_isTimeout)
                {
                    _isTimeout = false;
                    _facebookProfilePictureLoader.LoadSavedPicture();
                    _gameResultViewer.UpdateView(ConvertGameResultData(result));
                    WarningNotificationManager.Instance.CloseNotification();
                }
            }
            else
            {
                Debug.LogError("on game result updated failed, null");
            }
        }

        /// <summary>
        /// Runs for the lifetime of one room. It waits until both indexes are resolved, opens the
        /// room screen once, then drains _listEvent until it is stopped by InitDataRoom, LeaveRoom
        /// or OnDestroy. Each queued coroutine runs to completion before the next one starts.
        /// </summary>
        private IEnumerator UpdateViewWatcher()
        {
            //waiting for get my data and owner index data
            while (MyIndex == -2 || MyIndex == -1 || OwnerIndex == -2 || OwnerIndex == -1)
            {
                Debug.LogFormat("MyIndex : {0}, OwnerIndex : {1}", MyIndex, OwnerIndex);
                yield return null;
            }

            //start player data view
            _isInGameRoom = true;

            // Reaching the room view ends a rejoin successfully. The cant-join handler, flag,
            // timer and saved in-game marker are cleared here, while the loading notification
            // stays open until further down.
            if (GameManager.IsRejoin)
            {
                _networkControllerClient.OnCantJoinRoom -= OnCantJoinRoom;
                GameManager.IsRejoin = false;                
                TimeoutManager.Instance.StopTimer();

                MyDataManager.Instance.SaveInGameState(false);
            }

            if (_isCreateRoom)
            {
                _isCreateRoom = false;
                CangkulanAnalytics.SendCreateRoomAnalytics();
            }

            _isRedifineProfilPicture = false;

            Debug.Log("min bet current room " + _networkControllerClient.CurrentRoomProperties.MinimalBetting);
            // A room still at a minimum of 50, the same gem amount CreateRoom requires, keeps
            // _isGemAlreadySet false if no bet was chosen, so the owner is asked to pick one. Any
            // other minimum counts as already chosen.
            if(_networkControllerClient.CurrentRoomProperties.MinimalBetting == 50 && !_isGemAlreadySet)
            {
                _isGemAlreadySet = false;
            }
            else
            {
                _isGemAlreadySet = true;
            }

            // Clears the name and password inputs. UpdateRoomProperties fills them from the room
            // when its event runs.
            RoomNameSelected.text = string.Empty;
            PasswordSelected.text = string.Empty;
            IsInGameRoom = true;
            _matchMakingLoading.SetActive(false);
            if (_isGemAlreadySet)
            {
                CloseSelectBetPanel();
            }
            else
            {
                // Only the owner can choose the bet. Other players just get the panel closed.
                if(MyIndex == OwnerIndex)
                {
                    OpenSelectBetPanel();
                }
                else
                {
                    CloseSelectBetPanel();
                }
                
            }
            MainMenuNavigation.Instance.MultiPlayerToCreateRoomMenu();

            //set setting current play type
            SettingManager.Instance.SendCurrentPlayType();

            // A pending level-up screen is shown once the room view is open.
            if (GameManager.IsLevelup)
            {
                LevelUp();
            }

            LoadingNotificationManager.Instance.CloseNotification();
            PasswordJoinPopup.SetActive(false);

            while (true)
            {
                //process all event
                if (_listEvent.Count > 0)
                {
                    // yield return StartCoroutine waits for the dequeued coroutine, including
                    // nested ones such as the redraw inside UpdateActorData, before the next event
                    // is taken.
                    _currentProcess = _listEvent.Dequeue();
                    Debug.Log("current event : " + _currentProcess);
                    yield return StartCoroutine(_currentProcess);
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Redraws all four seats from listPlayer. Profile pictures come from the loader's cache. A
        /// missing one is requested and shows FillSlotImage until OnProfileImagePlayerOnRoomLoaded
        /// queues UpdateProfilPicture.
        /// </summary>
        private IEnumerator UpdateProfileView(ActorProperties[] listPlayer, ActorProperties myProperties)
        {
            Debug.Log("update profile view");
            
            // Checks the stored list rather than the argument, and the argument replaces the
            // stored list just below.
            if (_listPlayer != null)
            {
                if (myProperties != null)
                {
                    //update data
                    ListPlayer = listPlayer;
                    // MyIndex is recomputed against the new list, so it still points at the local
                    // player when the list's order or length has changed.
                    MyIndex = FindPlayerIndexByActorNumber(ListPlayer, myProperties.ActorNumber);
                    MySeatIndex = myProperties.SeatIndex;

                    if (!_isRedifineProfilPicture)
                    {
                        _facebookProfilePictureLoader.RedefineDictionary(ListPlayer);
                        _isRedifineProfilPicture = true;
                    }

                    int playerLength = ListPlayer.Length;

                    //load profile picture
                    for (int i = 0; i < playerLength; i++)
                    {
                        ActorProperties player = ListPlayer[i];
                        if (player != null)
                        {
                            Debug.Log("my seat index : " + MySeatIndex+ ", player seatindex : " + player.SeatIndex);
                            // An empty FBID or the string "-1" marks a player without a Facebook
                            // picture, and that player gets FillSlotImage.
                            if (!string.IsNullOrEmpty(player.FBID) && player.FBID != "-1")
                            {
                                Debug.Log("load other picture, myseatindex: "+MySeatIndex+ ", player on game room fb id : " + player.FBID);
                                Texture2D profilePicture = _facebookProfilePictureLoader.GetPicture(player.FBID);
                                if (profilePicture == null)
                                {
                                    _isPlayerProfilePictureLoaded = false;
                                    _facebookProfilePictureLoader.LoadProfilePicture(player.FBID);

                                    profilePicture = FillSlotImage;
                                }

                                player.ProfilePicture = profilePicture;
                            }
                            else
                            {
                                player.ProfilePicture = FillSlotImage;
                            }
                        }
                        else
                        {
                            Debug.LogError("load profile picture error, player null");
                        }
                    }

                    if (OwnerIndex != -1)
                    {
                        int amountPlayer = ListPlayer.Length;

                        // baseViewIndex rotates the table so the local seat lands at view 0. For
                        // example, MySeatIndex 2 gives a base of 2: seat 2 maps to (2+2)%4 = 0,
                        // seat 0 to 2, and seat 3 to (2+3)%4 = 1.
                        int baseViewIndex = _playerNumber - MySeatIndex;

                        // seatWatcher marks the seats taken in this pass, and each seat left false
                        // is drawn as empty below. Every SeatIndex must lie in 0 to 3 to index it.
                        bool[] seatWatcher = new bool[_playerNumber];

                        for (int i = 0; i < amountPlayer; i++)
                        {
                            ActorProperties tempActor = ListPlayer[i];
                            OtherData tempOtherData = new OtherData(tempActor);

                            Debug.Log("actor number : " + tempActor.ActorNumber + ", Seat index : " + tempActor.SeatIndex);
                            seatWatcher[tempActor.SeatIndex] = true;
                            int viewIndex = baseViewIndex + tempActor.SeatIndex;
                            viewIndex %= _playerNumber;

                            PlayerView[viewIndex].UpdateView(tempActor);
                            InfoPlayers[viewIndex].SetActive(true);
                            SitHereButton[viewIndex].gameObject.SetActive(false);
                            InvitePlayerButton[viewIndex].gameObject.SetActive(false);
                            ProfileButton[viewIndex].interactable = true;
                            SetProfileButton(ProfileButton[viewIndex], tempActor.SeatIndex);
                            ReadyStatus[viewIndex].SetActive(tempActor.IsReady);
                            _useBoosterSymbol[viewIndex].SetActive(tempActor.IsUsingBooster);

                            // View 0 is the local player's own seat. An owner therefore gets a
                            // kick button on every other occupied seat and never on their own.
                            if (MyIndex == OwnerIndex && viewIndex != 0)
                            {
                                KickButton[viewIndex].gameObject.SetActive(true);
                                // The kick listener is bound to this player's actor number, which
                                // is what KickPlayer receives.
                                SetKickButton(KickButton[viewIndex], tempActor.ActorNumber);
                            }

                            // i is a position in ListPlayer, which is what OwnerIndex holds, so
                            // the crown follows the owner's entry wherever that seat is drawn.
                            if (i == OwnerIndex)
                            {
                                RoomOwnerSymbol[viewIndex].SetActive(true);
                            }
                            else
                            {
                                RoomOwnerSymbol[viewIndex].SetActive(false);
                            }
                        }

                        //clear the view of empty seats
                        for (int i = 0; i < _playerNumber; i++)
                        {
                            // Empty seats offer Sit Here and Invite. Both are bound to the seat
                            // number i, not to the view slot.
                            if (!seatWatcher[i])
                            {
                                int viewIndex = baseViewIndex + i;
                                viewIndex %= _playerNumber;
                                if (InfoPlayers[viewIndex] != null)
                                {
                                    PlayerView[viewIndex].UpdateProfileImage(EmptySlotImage);
                                    InfoPlayers[viewIndex].SetActive(false);
                                    ReadyStatus[viewIndex].SetActive(false);
                                    SitHereButton[viewIndex].gameObject.SetActive(true);
                                    SetSitButton(SitHereButton[viewIndex], i);
                                    SetInviteButton(InvitePlayerButton[viewIndex], i);
                                    InvitePlayerButton[viewIndex].gameObject.SetActive(true);
                                    ProfileButton[viewIndex].interactable = false;
                                    RoomOwnerSymbol[viewIndex].SetActive(false);
                                    _useBoosterSymbol[viewIndex].SetActive(false);

                                    // View 0's kick button is not touched here, which matches the
                                    // occupied-seat pass that never shows it.
                                    if (viewIndex != 0)
                                    {
                                        KickButton[viewIndex].gameObject.SetActive(false);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("my actor properties null");
                }
            }
            else
            {
                Debug.LogError("list player null update profile view");
            }
            yield return null;
        }

        /// <summary>
        /// Shows a player's ready mark at their rotated seat and plays the ready sound. For the
        /// local player who is not the owner, it also keeps _isReady and the button label in step
        /// with the server.
        /// </summary>
        private IEnumerator UpdateReadyView(ActorProperties readyPlayer, bool ready)
        {
            int index = FindPlayerIndexByActorNumber(ListPlayer, readyPlayer.ActorNumber);
            if (index != -1)
            {
                //me ready case
                if (MyIndex == index && MyIndex != OwnerIndex)
                {

                    // The Ready button negates this confirmed value on its next press, and
                    // SetSitButton refuses seat changes while it is true.
                    _isReady = ready;

                    if (_isReady)
                    {
                        TextOnReadyOrStartButton.text = "Cancel";
                    }
                    else
                    {
                        TextOnReadyOrStartButton.text = "Ready";
                    }
                }

                //update view
                int readyStatusIndex = GetViewIndexBaseDataIndex(ListPlayer[index].SeatIndex);
                ReadyStatus[readyStatusIndex].SetActive(ready);

                //play sound if ready
                if (ready)
                {
                    SFXManager.Instance.PlaySound(SFX.Ready);
                }
            }
            else
            {
                Debug.LogError("actor : " + readyPlayer.ActorNumber + " not found");
            }
            yield return null;
        }

        /// <summary>
        /// OwnerIndex is looked up again for the new owner. The button listeners are replaced, so
        /// an owner change never leaves both the Start and Ready actions attached.
        /// </summary>
        private IEnumerator UpdateChangeOwnerView(ActorProperties newOwner)
        {
            OwnerIndex = FindPlayerIndexByActorNumber(ListPlayer, newOwner.ActorNumber);

            //update room button
            ReadyOrStartButton.onClick.RemoveAllListeners();

            if (MyIndex != -1)
            {
                if (OwnerIndex != -1)
                {
                    int indexView = GetViewIndexBaseDataIndex(ListPlayer[OwnerIndex].SeatIndex);
                    if (OwnerIndex == MyIndex)
                    {
                        // The owner's Start button starts disabled. OnCanStartGameChanged enables
                        // it once the server allows the game to start.
                        TextOnReadyOrStartButton.text = "Start";
                        ReadyOrStartButton.onClick.AddListener(delegate {
                            StartGame();
                            SFXManager.Instance.PlaySound(SFX.ConfirmButton);
                        });
                        ReadyOrStartButton.interactable = false;
                        RoomNameSelected.interactable = true;
                        BetButton.interactable = true;
                        PasswordSelected.interactable = true;
                        PasswordSelected.contentType = InputField.ContentType.Standard;
                        // Becoming the owner clears the room password both locally and on the
                        // server.
                        _passwordRoom = string.Empty;

                        _networkControllerClient.SetRoomPassword(_passwordRoom);
                    }
                    else
                    {
                        if (_isReady)
                        {
                            TextOnReadyOrStartButton.text = "Cancel";
                        }
                        else
                        {
                            TextOnReadyOrStartButton.text = "Ready";
                        }

                        // The listener reads _isReady when it is pressed, not when it is attached,
                        // so each press asks for the opposite of the latest confirmed state.
                        ReadyOrStartButton.onClick.AddListener(delegate {
                            _networkControllerClient.SetReady(!_isReady);
                            SFXManager.Instance.PlaySound(SFX.TapButton);
                        });
                        ReadyOrStartButton.interactable = true;
                        // Only the owner may edit the room name, bet and password, so these inputs
                        // are locked for everyone else.
                        RoomNameSelected.interactable = false;
                        BetButton.interactable = false;
                        PasswordSelected.interactable = false;
                    }
                }
                else
                {
                    Debug.LogError("owner index not found update change owner");
                }
            }
            else
            {
                Debug.LogError("my index not set yet update change owner view");
            }

            // Redraws the seats so the owner crown and kick buttons follow the new owner, once
            // MyIndex is known.
            if (MyIndex != -1)
            {
                yield return StartCoroutine(UpdateProfileView(ListPlayer, ListPlayer[MyIndex]));
            }
        }

        /// <summary>
        /// Any positive minimum bet marks the bet as chosen. The room name and the bet view are
        /// always updated, but the password field is only filled once both indexes are known.
        /// </summary>
        private IEnumerator UpdateRoomProperties(RoomProperties roomProperties)
        {
            Debug.Log("UpdateRoomProperties, min bet : "+roomProperties.MinimalBetting);
            if(roomProperties.MinimalBetting > 0)
            {
                _isGemAlreadySet = true;
            }
            RoomNameSelected.text= roomProperties.RoomName;
            _betRoomSelectViewer.UpdateView(roomProperties.MinimalBetting);
            

            if (MyIndex != -1)
            {
                if (OwnerIndex != -1)
                {
                    if (roomProperties.IsPassword)
                    {
                        Debug.Log("current room has password");
                        // The password text comes from the network controller's current room, not
                        // from the roomProperties argument.
                        PasswordSelected.text = _networkControllerClient.CurrentRoomProperties.GetPassword();
                    }
                    else
                    {
                        PasswordSelected.text = string.Empty;
                    }
                }
                else
                {
                    Debug.LogError("owner index has not set yet update room properties");
                }
            }
            else
            {
                Debug.LogError("my index has not set yet update room properties");
            }

            yield return null;
        }

        /// <summary>
        /// Replaces one player's entry in ListPlayer and updates MySeatIndex when it is the local
        /// player. It then redraws every seat, because a seat change moves the rotation base for
        /// all views.
        /// </summary>
        private IEnumerator UpdateActorData(ActorProperties actor)
        {
            int index = FindPlayerIndexByActorNumber(ListPlayer, actor.ActorNumber);
            if (index != -1)
            {
                if (index == MyIndex)
                {
                    MySeatIndex = actor.SeatIndex;
                }

                ListPlayer[index] = actor;

                Debug.Log("MyIndex UpdateActorData : " + MyIndex);
                // Guards against MyIndex still being -2 or -1, or pointing past a list that has
                // shrunk, before ListPlayer[MyIndex] is read.
                if (MyIndex >= 0 && MyIndex < ListPlayer.Length)
                {
                    yield return StartCoroutine(UpdateProfileView(ListPlayer, ListPlayer[MyIndex]));
                }
                else
                {
                    Debug.LogError("out index trying to access index : " + MyIndex);
                }
            }
            else
            {
                Debug.LogError("actor : " + actor.ActorNumber + ", not found on my actor updated");
            }
            yield return null;
        }

        /// <summary>
        /// Shows or hides one player's booster icon in their rotated seat slot, following status.
        /// </summary>
        private IEnumerator UpdateBoosterUseView(ActorProperties actor, CardEffect cardEffect, bool status)
        {
            int actorIndex = FindPlayerIndexByActorNumber(ListPlayer, actor.ActorNumber);
            if (actorIndex != -1)
            {
                if (MyIndex != -1)
                {
                    int indexView = GetViewIndexBaseDataIndex(ListPlayer[actorIndex].SeatIndex);
                    Debug.Log("use booster actor : " + actor.ActorNumber + ", actor index " + actorIndex + ", index view : " + indexView + ", status : " + status);
                    _useBoosterSymbol[indexView].SetActive(status);
                }
                else
                {
                    Debug.LogError("my index not set on booster use");
                }
            }
            else
            {
                Debug.LogError("actor : "+actor.ActorNumber+" not found on booster user");
            }
            yield return null;
        }

        /// <summary>
        /// Only toggles whether the button can be pressed. The owner's Start listener was attached
        /// by UpdateChangeOwnerView.
        /// </summary>
        private IEnumerator UpdateStartButton(bool canStartGame)
        {
            ReadyOrStartButton.interactable = canStartGame;
            yield return null;
        }
        /// <summary>
        /// CardSleeve and TableBackground choices are stored in GameManager, and any other item
        /// type is ignored.
        /// </summary>
        private IEnumerator UpdateCurrentRoomItem(int indexItem, ItemType type)
        {
            Debug.Log("UpdateCurrentRoomItem : " + indexItem + ", type : " + type.ToString());
            if (type == ItemType.CardSleeve)
            {
                GameManager.SelectedSleeve = indexItem;
            }

            if (type == ItemType.TableBackground)
            {
                GameManager.SelectedBackground = indexItem;
            }
            yield return null;
        }
        /// <summary>
        /// Runs after the loader finishes a download. It updates only the first player with that
        /// FBID, takes the texture from the loader's cache and redraws just that player's seat.
        /// </summary>
        private IEnumerator UpdateProfilPicture(string FBID)
        {
            Debug.LogFormat("UpdateProfilPicture {0}",FBID);
            if (!string.IsNullOrEmpty(FBID))
            {
                foreach(ActorProperties actor in ListPlayer)
                {
                    if (actor.FBID == FBID)
                    {
                        actor.ProfilePicture = _facebookProfilePictureLoader.GetPicture(FBID);
                        int viewIndex = GetViewIndexBaseDataIndex(actor.SeatIndex);
                        PlayerView[viewIndex].UpdateView(actor);
                        Debug.LogFormat("Update Profile Picture Player, FBID : {0}, Seat Index {1}, View Index {2}",FBID, actor.SeatIndex, viewIndex);
                        break;
                    }
                }
            }

            yield return null;
        }
        /// <summary>
        /// Queued instead of drawn at once, so it cannot interleave with a redraw already running
        /// in UpdateViewWatcher.
        /// </summary>
        private void OnProfileImagePlayerOnRoomLoaded(string FBID)
        {
            _listEvent.Enqueue(UpdateProfilPicture(FBID));
        }

        /// <summary>
        /// Prepares the controller for a new room. Indexes go back to -2, per-room flags are
        /// cleared (including _isAcceptInvitation), pending events are dropped, the local booster
        /// use flags are reset, and a fresh UpdateViewWatcher is started.
        /// </summary>
        private void InitDataRoom()
        {
            Debug.Log("init room");
            MyIndex = -2;
            OwnerIndex = -2;

            if (_updateViewWatcher != null)
            {
                // Stopping the old watcher first keeps two watchers from draining the same queue.
                StopCoroutine(_updateViewWatcher);
            }

            _updateViewWatcher = UpdateViewWatcher();

            _isInGameRoom = false;
            _isReady = false;
            _isGemAlreadySet = false;
            _isAcceptInvitation = false;
            MyData.Instance.ResetUseBoosterStatus();

            _listEvent.Clear();

            StartCoroutine(_updateViewWatcher);
        }

        /// <summary>
        /// Hides all four seats, booster icons and crowns, and locks the owner inputs, so nothing
        /// from a previous room shows while the server answers a join.
        /// </summary>
        private void InitViewRoom()
        {
            for (int i = 0; i < _playerNumber; i++)
            {
                InfoPlayers[i].SetActive(false);
                _useBoosterSymbol[i].SetActive(false);
                RoomOwnerSymbol[i].SetActive(false);
            }

            RoomNameSelected.interactable = false;
            BetButton.interactable = false;
            PasswordSelected.interactable = false;
            ReadyOrStartButton.interactable = false;
        }

        /// <summary>
        /// Sends the analytics event before asking the server to start, and both calls use the same
        /// play type string.
        /// </summary>
        public void StartGame()
        {
            CangkulanAnalytics.SendPlayGameAnalytics("MultiPlayer");
            _networkControllerClient.StartTheGame("MultiPlayer");
        }

        /// <summary>
        /// A bet is accepted only while no ready mark is shown and it does not exceed the smallest
        /// gem balance in the room. For example, balances 300, 120 and 500 allow bets up to 120, so
        /// 150 is refused with a warning. If someone is already ready, the bet is treated as set
        /// and the panel closes.
        /// </summary>
        public void SetSelectBet(int betAmount)
        {
            int maxBet = GetMaxBetInRoom();

            bool isThereAreaPlayersReady = IsThereAreaPlayersReady();

            Debug.Log("select bet " + betAmount + ", max bet : " + maxBet + ", isThereAreaPlayersReady : " + isThereAreaPlayersReady);

            if (!isThereAreaPlayersReady)
            {
                if (betAmount <= maxBet)
                {
                    _networkControllerClient.SetBet(betAmount);
                    CloseSelectBetPanel();
                }
                else
                {
                    WarningNotificationManager.Instance.ShowNotification("Pemilihan taruhan gem gagal, ada player yang gemnya tidak mencukupi");
                }
            }
            else
            {
                //set default bet, if bet already decided
                WarningNotificationManager.Instance.ShowNotification("Pemilihan taruhan gem gagal, ada player yang sudah ready");
                _isGemAlreadySet = true;
                CloseSelectBetPanel();
            }
        }

        public void SetRoomName()
        {
            string name = RoomNameSelected.text;
            _networkControllerClient.SetRoomName(name);
        }

        /// <summary>
        /// The password is also kept in _passwordRoom. Becoming owner, joining without a password
        /// and returning to the lobby all empty it.
        /// </summary>
        public void SetPassword()
        {
            Debug.Log("set password");
            _passwordRoom = PasswordSelected.text;
            _networkControllerClient.SetRoomPassword(_passwordRoom);
        }

        /// <summary>
        /// Each of these binders removes earlier listeners first, because the same buttons are
        /// rebound on every redraw. Without that, one press would fire once for every redraw so
        /// far.
        /// </summary>
        public void SetKickButton(Button kickButton, int index)
        {
            kickButton.onClick.RemoveAllListeners();
            kickButton.onClick.AddListener(delegate {
                Debug.Log("kick player, " + index);
                _networkControllerClient.KickPlayer(index);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }

        /// <summary>
        /// The seat request is refused locally while the player is ready, but the tap sound plays
        /// in both cases.
        /// </summary>
        public void SetSitButton(Button sitButton, int index)
        {
            sitButton.onClick.RemoveAllListeners();
            sitButton.onClick.AddListener(delegate {
                if (!_isReady)
                {
                    _networkControllerClient.SetPlayerSeat(index);
                    CangkulanAnalytics.SendSetSeatAnalytics(index);
                    Debug.Log("set seat " + index);
                }
                else
                {
                    WarningNotificationManager.Instance.ShowNotification("Request Gagal, Kamu dalam keadaan ready");
                }

                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }

        /// <summary>
        /// Opens the friend list for this seat, and InviteFriend later sends the seat along with
        /// the invitation.
        /// </summary>
        public void SetInviteButton(Button inviteButton, int seatIndex)
        {
            inviteButton.onClick.RemoveAllListeners();
            inviteButton.onClick.AddListener(delegate {
                OpenFriendListWindowRoom(seatIndex);
                Debug.Log("set seat " + seatIndex);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }

        /// <summary>
        /// Bound to a seat number rather than a player, so OpenProfileInRoom finds whoever sits
        /// there when the button is pressed.
        /// </summary>
        public void SetProfileButton(Button profileButton, int seatIndex)
        {
            Debug.Log("Set profile button " + seatIndex);
            profileButton.onClick.RemoveAllListeners();
            profileButton.onClick.AddListener(delegate {
                OpenProfileInRoom(seatIndex);
                Debug.Log("open profile seat " + seatIndex);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }

        /// <summary>
        /// Sets the four booster buttons from MyData and PriceManager. A booster already bought is
        /// marked free and not purchasable. An unbought one is purchasable when the gem balance
        /// covers its price.
        /// </summary>
        public void InitBuyBoosterWindowView()
        {
            Debug.Log("ini booster view");

            bool isFreeBooster;
            bool isCurrentBooster;
            bool isUsed;
            int cost;
            // currentTotalCost stays 0 through the loop, so each price is compared with the whole
            // balance on its own. For example, 100 gems with prices of 50 and 80 marks both as
            // affordable.
            int currentTotalCost = 0;
            for (int i = 0; i < 4; i = i + 1)
            {
                isFreeBooster = MyData.Instance.BuyBoosterStatus[i];
                isUsed = MyData.Instance.UseBoosterStatus[i];
                cost = PriceManager.BoosterPrice[i];

                if (isFreeBooster)
                {
                    isCurrentBooster = false;
                }
                else
                {
                    isCurrentBooster = (MyData.Instance.Gem - currentTotalCost) >= cost;
                }

                _buyBoosterViewer.SetBoosterButtonView(i, isCurrentBooster, isFreeBooster, isUsed, cost);
            }
        }

        /// <summary>
        /// The first press on a booster buys it. Once it is bought, each later press toggles its
        /// use flag in MyData and sends that flag to the server with the local actor number.
        /// </summary>
        public void BuyBooster(int effectIndex)
        {
            CardEffect cardEffect = (CardEffect)effectIndex;
            // Booster slots start at zero while effect values start at one. effectIndex 1 maps to
            // slot 0, and effectIndex 4 maps to slot 3.
            int boosterIndex = effectIndex - 1;

            if (!MyData.Instance.BuyBoosterStatus[boosterIndex])
            {
                Debug.Log("buy booster " + cardEffect.ToString());
                _networkControllerClient.BuyBooster(cardEffect);
                _buyBoosterViewer.SetBoosterButtonCanBeUsed(boosterIndex);
                MyData.Instance.SetBuyBoosterStatus(boosterIndex, true);
                CangkulanAnalytics.SendBuyBoosterAnalytics(((Booster)boosterIndex).ToString());
            }
            else
            {
                // Reads the local actor from ListPlayer[MyIndex], so this branch relies on MyIndex
                // having been resolved in the current room.
                int actorNumber = ListPlayer[MyIndex].ActorNumber;

                MyData.Instance.SetUseBoosterStatus(boosterIndex);

                Debug.Log("use booster, actor : " + actorNumber + " card booster : " + ((Booster)boosterIndex).ToString() + ", use booster " + MyData.Instance.UseBoosterStatus[boosterIndex]);

                _buyBoosterViewer.SetBoosterUsedStatus(boosterIndex, MyData.Instance.UseBoosterStatus[boosterIndex]);
                _networkControllerClient.UseBooster(actorNumber, cardEffect, MyData.Instance.UseBoosterStatus[boosterIndex]);
            }
        }

        public void OpenChatWindow()
        {
            ChatWindow.SetActive(true);
        }

        /// <summary>
        /// Reads the ready marks drawn on screen rather than ListPlayer, so it reflects what the
        /// last UpdateReadyView or UpdateProfileView drew. activeInHierarchy also reports false for
        /// marks whose parent is inactive.
        /// </summary>
        private bool IsThereAreaPlayersReady()
        {
            for (int i = 0; i < _playerNumber; i++)
            {
                if (ReadyStatus[i].activeInHierarchy)
                {
                    return true;
                }
            }

            return false;
        }

        //filter bet and lobby section
        public void OpenCloseFilterBetPanel()
        {
            _betLobbyFilterViewer.OpenCloseBetPanel(FilterBetAmount);
        }

        /// <summary>
        /// Setting a filter also closes its panel and redraws the lobby list with the new amount.
        /// </summary>
        public void SetFilterBet(int betAmount)
        {
            FilterBetAmount = betAmount;
            _betLobbyFilterViewer.UpdateView(betAmount);
            _betLobbyFilterViewer.CloseBetPanel();

            RefreshRoom();
        }

        //room bet section
        public void OpenSelectBetPanel()
        {
            Debug.Log("OpenSelectBetPanel");

            bool isThereAreaPlayersReady = IsThereAreaPlayersReady();
            if (!isThereAreaPlayersReady)
            {
                _selectBetViewManager.GenerateBetView(GetMaxBetInRoom());
                _betRoomSelectViewer.OpenBetPanel(_isGemAlreadySet);
            }
            else
            {
                WarningNotificationManager.Instance.ShowNotification("Pemilihan taruhan gem gagal, ada player yang sudah ready");
            }

        }

        public void CloseSelectBetPanel()
        {
            Debug.Log("CloseSelectBetPanel");
            
            _betRoomSelectViewer.CloseBetPanel();
        }

        /// <summary>
        /// Returns the smallest gem balance among non-null players, which is the highest bet every
        /// player can pay. Zero stands for "not yet set": balances 300, 120 and 500 give 300, then
        /// 120, then 120 again. An empty list returns 0.
        /// </summary>
        private int GetMaxBetInRoom()
        {
            int maxBet = 0;

            ActorProperties tempActor;
            int playerLength = _listPlayer.Length;
            for (int i = 0; i < playerLength; i++)
            {
                tempActor = _listPlayer[i];
                if (tempActor != null)
                {
                    Debug.Log(i + " actor gem : " + tempActor.Gems);
                    if (maxBet == 0)
                    {
                        maxBet = tempActor.Gems;
                        Debug.Log("set max bet : " + maxBet);
                    }
                    else
                    {
                        if (tempActor.Gems < maxBet)
                        {
                            maxBet = tempActor.Gems;
                            Debug.Log("set max bet : " + maxBet);
                        }
                    }
                }
                else
                {
                    Debug.LogError("actor index " + i + " null in get max bet in room");
                }
            }

            Debug.Log("GetMaxBetInRoom from " + playerLength + " player : " + maxBet);

            return maxBet;
        }

        /// <summary>
        /// Used when the client is already in the lobby. The list is rebuilt from the network's
        /// stored RoomList instead of waiting for an update, then shown with no bet filter.
        /// </summary>
        private void GoToLobby()
        {

            OnRoomListUpdated(_networkControllerClient.RoomList.ToArray());
            _passwordRoom = string.Empty;
            MainMenuNavigation.Instance.MainToMultiPlayerMenu();
            _hasRefreshRoom = true;
            SetFilterBet(0);
        }

        /// <summary>
        /// Does nothing until a room list has been received.
        /// </summary>
        public void RefreshRoom()
        {
            Debug.Log("refresh (filter name : " + FilterBetAmount + ")");

            if (_listRoom != null)
            {
                Debug.Log("refresh room found " + _listRoom.Length);
                RVManager.ShowRoom(_listRoom, FilterBetAmount);
            }
        }

        /// <summary>
        /// Creating a room needs at least 50 gems. Below that, the not-enough-gems panel offers the
        /// shop instead.
        /// </summary>
        public void CreateRoom()
        {
            Debug.Log("create room, my gem : " + MyData.Instance.Gem + ", min bet : " + 50);
            _isCreateRoom = true;
            if(MyData.Instance.Gem >= 50)
            {
                _networkControllerClient.CreateGame();
            }
            else
            {
                _gemNotEnoughPanel.SetActive(true);
            }
        }

        public void LeaveLobby()
        {
            Debug.Log("leave lobby");

            MainMenuNavigation.Instance.MultiPlayerToMainMenu();
        }

        /// <summary>
        /// Picks the transition from where the player came from: from a room back to the lobby, or
        /// from the main menu into it. Other previous states only close the loading popup.
        /// </summary>
        private void UpdateLobbyView()
        {
            Debug.Log("update lobby view");
            _passwordRoom = string.Empty;
            if (_prevState == NetworkController.NetworkState.OnGame)
            {
                MainMenuNavigation.Instance.CreateRoomToMultiPlayerMenu();
            }
            else if(_prevState == NetworkController.NetworkState.Connected)
            {
                MainMenuNavigation.Instance.MainToMultiPlayerMenu();
            }

            LoadingNotificationManager.Instance.CloseNotification();
        }

        /// <summary>
        /// Linear search that returns the first position whose ActorNumber matches, or -1 when
        /// there is no match or the list is null. For example, [7, 3, 12] searched for 12 gives 2.
        /// </summary>
        public int FindPlayerIndexByActorNumber(ActorProperties[] listPlayer, int actorNumber)
        {
            if (listPlayer != null)
            {
                int playerAmount = listPlayer.Length;
                for (int i = 0; i < playerAmount; i++)
                {
                    if (listPlayer[i].ActorNumber == actorNumber)
                    {
                        return i;
                    }
                }
            }
            else
            {
                Debug.LogError("list player null");
            }
            return -1;
        }

        /// <summary>
        /// Returns the first player sitting in the given seat, or null when that seat is empty or
        /// the list is null.
        /// </summary>
        public ActorProperties FindActorPropertiesBySeatIndex(ActorProperties[] listPlayer, int seatIndex)
        {
            if (listPlayer != null)
            {
                int playerAmount = listPlayer.Length;
                for (int i = 0; i < playerAmount; i++)
                {
                    if (listPlayer[i].SeatIndex == seatIndex)
                    {
                        return listPlayer[i];
                    }
                }
            }
            else
            {
                Debug.LogError("list player null");
            }
            return null;
        }

        /// <summary>
        /// Searches the static lobby list and returns null when no room has that id.
        /// </summary>
        public GameRoom FindRoomById(string id)
        {
            foreach (GameRoom room in _listRoom)
            {
                if (room.RoomId.Equals(id))
                {
                    return room;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a seat to a view slot relative to the local seat, as (playerNumber - MySeatIndex +
        /// seatIndex) % playerNumber. With 4 seats and MySeatIndex 3, seat 3 gives 0 and seat 1
        /// gives (1+1)%4 = 2. Adding playerNumber first keeps the sum non-negative for seats 0 to
        /// 3.
        /// </summary>
        public int GetViewIndexBaseDataIndex(int seatIndex)
        {
            int viewIndex = _playerNumber - MySeatIndex;
            viewIndex += seatIndex;

            viewIndex %= _playerNumber;
            return viewIndex;
        }

        /// <summary>
        /// The search text is read and the field cleared before the request is sent. A room that is
        /// found comes back through OnSearchFound.
        /// </summary>
        public void OnEditFilterNameDone()
        {
            FilterName = FilterNameField.text;
            FilterNameField.text = string.Empty;
            _networkControllerClient.Search(FilterName);
        }

        /// <summary>
        /// Stops the room's UpdateViewWatcher, so no queued event redraws a room being left. It
        /// also clears _hasRefreshRoom, so the next room list redraws the lobby.
        /// </summary>
        public void LeaveRoom()
        {
            Debug.Log("leave room");

            if (_updateViewWatcher != null)
            {
                StopCoroutine(_updateViewWatcher);
                _updateViewWatcher = null;
            }

            IsInGameRoom = false;
            _hasRefreshRoom = false;
            _networkControllerClient.LeaveRoom();
        }

        /// <summary>
        /// Joining by id clears _isCreateRoom, so the create-room analytics event is not sent for a
        /// room that was joined.
        /// </summary>
        public void JoinGame(string roomId)
        {
            _isCreateRoom = false;
            GameRoom roomTemp = FindRoomById(roomId);
            if (roomTemp != null)
            {
                JoinGame(roomTemp);
            }
            else
            {
                Debug.Log("not found");
                LoadingNotificationManager.Instance.CloseNotification();
                WarningNotificationManager.Instance.ShowNotification("Room tidak ditemukan");
            }
        }

        /// <summary>
        /// Checks run in this order: enough gems for the room's bet, no game in progress, fewer
        /// than 4 players, then password. The room id is stored first, so JoinGameWithPassword can
        /// use it after the popup.
        /// </summary>
        public void JoinGame(GameRoom room)
        {
            _roomId = room.RoomId;
            

            if (room.Gems <= MyData.Instance.Gem)
            {
                if (!room.IsPlaying)
                {
                    if (room.CurrentPlayerAmount < 4)
                    {
                        if (room.IsPassword)
                        {
                            PasswordJoinPopup.SetActive(true);
                            RoomNameOnPasswordPopup.text = room.Name;
                        }
                        else
                        {
                            _passwordRoom = string.Empty;
                            // Without a password, _passwordRoom is emptied so a password typed for
                            // another room is not sent.
                            JoinGame();
                        }
                    }
                    else
                    {
                        LoadingNotificationManager.Instance.CloseNotification();
                        WarningNotificationManager.Instance.ShowNotification("Room penuh");
                    }
                }
                else
                {
                    LoadingNotificationManager.Instance.CloseNotification();
                    WarningNotificationManager.Instance.ShowNotification("Permainan sedang berlangsung");
                }
            }
            else
            {
                LoadingNotificationManager.Instance.CloseNotification();
                WarningNotificationManager.Instance.ShowNotification("Gem tidak cukup");
            }
        }

        /// <summary>
        /// Clears the seat views, shows the waiting popup and sends the stored room id and password
        /// to the network controller.
        /// </summary>
        public void JoinGame()
        {
            Debug.Log("send join room, to room id : " + _roomId);
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
            InitViewRoom();
            _networkControllerClient.JoinGame(_roomId, _passwordRoom, -1);
        }

        /// <summary>
        /// Sends the typed password for the room stored by JoinGame(GameRoom) and clears the field.
        /// UpdateViewWatcher hides the popup once the room opens.
        /// </summary>
        public void JoinGameWithPassword()
        {
            _passwordRoom = PasswordFieldOnPasswordPopup.text;

            Debug.Log("room id : " + _roomId + " join with password");
            PasswordFieldOnPasswordPopup.text = string.Empty;
            _networkControllerClient.JoinGame(_roomId, _passwordRoom, -1);
        }

        public void CancelJoinGame()
        {
            PasswordFieldOnPasswordPopup.text = string.Empty;
            ResetPasswordPanelContent();
            PasswordJoinPopup.SetActive(false);
        }

        public void ResetPasswordPanelContent()
        {
            RoomNameOnPasswordPopup.text = string.Empty;
            PasswordFieldOnPasswordPopup.text = string.Empty;
        }

        /// <summary>
        /// Creates the invitation queue, then shows queued invitations one at a time and waits for
        /// each answer. While the player is in a game room, an invitation from someone already in
        /// that room is dropped without being shown.
        /// </summary>
        private IEnumerator InvitationWatcher()
        {
            _listInvitation = new Queue<InvitationRequest>();
            InvitationRequest invitation;

            while (true)
            {
                if (_listInvitation.Count > 0)
                {
                    invitation = _listInvitation.Dequeue();

                    if (_networkControllerClient.State == NetworkController.NetworkState.OnGame && _isInGameRoom)
                    {
                        if (_listPlayer != null)
                        {
                            bool isSameRoom = false;
                            foreach (ActorProperties player in _listPlayer)
                            {
                                if (player.UserID == invitation.InviteUserID)
                                {
                                    isSameRoom = true;
                                    break;
                                }
                            }

                            if (!isSameRoom)
                            {
                                yield return StartCoroutine(ShowInvitation(invitation));
                            }
                        }
                        else
                        {
                            Debug.LogError("hide invitation fail because _listplayer null");
                            yield return StartCoroutine(ShowInvitation(invitation));
                        }
                    }
                    else
                    {
                        yield return StartCoroutine(ShowInvitation(invitation));
                    }
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Names come back in request order, so they are matched to _friendList by position. If the
        /// lengths differ, all the names are dropped and the ids stay as the displayed names.
        /// </summary>
        private void OnFBUserNameRequestComplete(FBUserNameResult result)
        {
            Debug.Log("OnFBUserNameRequestComplete");

            if (result.IsSuccess)
            {
                if(result.FbNameList.Length== _friendList.Count)
                {
                    for(int i = 0; i < result.FbNameList.Length; i++)
                    {
                        FriendList friend = _friendList[i];
                        friend.Name = result.FbNameList[i];
                        _friendListManager.UpdateViewAtIndex(i, friend);
                    }
                }
                else
                {
                    Debug.LogError("OnFBUserNameRequestComplete failed, length item not same");
                }
            }
            else
            {
                Debug.LogError("OnFBUserNameRequestComplete failed");
            }
        }

        /// <summary>
        /// Hands the request to InvitationManager with the accept and decline callbacks, then waits
        /// until one of them sets _isConfirmInvitationDone.
        /// </summary>
        private IEnumerator ShowInvitation(InvitationRequest request)
        {
            Debug.Log("show invitation");
            _isConfirmInvitationDone = false;
            _invitationManager.ShowInvitation(request,AcceptInvitation,DeclineInvitation);

            while (!_isConfirmInvitationDone) yield return null;
        }

        /// <summary>
        /// Friend data needs the lobby connection. In the lobby, the request starts now. Otherwise
        /// JoinLobby is sent, and the OnLobby state starts the request through
        /// _isOpenFriendListMainMenu. Offline players get the go-online panel.
        /// </summary>
        public void OpenFriendListWindowInMainMenu()
        {
            Debug.Log("open friend list");
            if (LoginManager.Instance.IsConnected)
            {
                if (_networkControllerClient.State == NetworkController.NetworkState.OnLobby)
                {
                    DoRequestFirendListMainMenu();
                }
                else
                {

                    LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                    _networkControllerClient.JoinLobby();
                    _isOpenFriendListMainMenu = true;
                }
            }
            else
            {
                _goOnlinePanel.SetActive(true);
            }
        }

        public void OpenFriendListWindowRoom(int seatIndex)
        {
            _seatIndex = seatIndex;
            Debug.Log("open friend list for seat index " + _seatIndex);
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
            StartRequestFriend();
        }

        private void DoRequestFirendListMainMenu()
        {
            Debug.Log("DoRequestFirendListMainMenu");
            _seatIndex = -1;
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
            StartRequestFriend();
        }

        public void CloseFriendListWindow()
        {
            MainMenuNavigation.Instance.CloseFriendListWindow();
        }

        /// <summary>
        /// Seat -1 means the main menu list, which closes when an invite is sent. From a room, the
        /// list stays open for more invites.
        /// </summary>
        public void InviteFriend(string fbId, int seat)
        {
            Debug.Log("invite fbid : " + fbId + ", seat : " + seat);
            if (seat == -1) CloseFriendListWindow();
            _networkControllerClient.InviteFacebookFriend(fbId, seat);
        }

        /// <summary>
        /// Marks each friend as online when its id is in the server's list, and redraws every row
        /// with the current seat. It then closes the loading popup and opens the friend window,
        /// even when the list is null.
        /// </summary>
        public void OnGetFacebookFriendOnline(string[] onlineFriends)
        {
            if (onlineFriends != null)
            {
                int friendListCount = _friendList.Count;
                int onlineFriendCount = onlineFriends.Length;
                Debug.Log("online friends : " + onlineFriendCount);

                for (int i = 0; i < friendListCount; i++)
                {
                    bool isOnline = false;
                    FriendList data = _friendList[i];

                    for (int j = 0; j < onlineFriendCount; j++)
                    {
                        if (data.FbId == onlineFriends[j])
                        {
                            Debug.Log("fb id online : " + onlineFriends[j]);
                            isOnline = true;
                            break;
                        }
                    }

                    data.IsOnline = isOnline;
                    _friendListManager.UpdateViewAtIndex(i, data, _seatIndex);
                }
            }
            else
            {
                Debug.LogError("friend online null");
            }
            LoadingNotificationManager.Instance.CloseNotification();
            MainMenuNavigation.Instance.OpenFriendListWindow();
        }

        /// <summary>
        /// The handler removes itself before anything else, then finds the friend's row through
        /// _friendIndexDictionary. An id that is not in the dictionary is only logged.
        /// </summary>
        private void OnProfileImageInviteLoaded(FacebookUserInfo info)
        {
            info.OnProfileImageLoaded -= OnProfileImageInviteLoaded;

            if (_friendIndexDictionary.ContainsKey(info.id))
            {
                int friendIndex = _friendIndexDictionary[info.id];
                FriendList friend = _friendList[friendIndex];
                if(friend != null)
                {
                    friend.ProfilePicture = info.GetProfileImage(FacebookProfileImageSize.normal);
                    _friendListManager.UpdateViewAtIndex(friendIndex, friend);
                    Debug.LogFormat("profil picture fb id : {0} loaded", info.id);
                }
                else
                {
                    Debug.LogErrorFormat("profil picture fb id : {0} fail to assign, data not found", info.id);
                }
            }
            else
            {
                Debug.LogErrorFormat("profil picture fb id : {0} fail to assign, fb id not found in dictionary", info.id);
            }
        }

        /// <summary>
        /// Friends are loaded only for LoginType 1. Other logins close the waiting popup and open
        /// the friend window without sending a request.
        /// </summary>
        private void StartRequestFriend()
        {
            Debug.Log("start request friend");
            if (MyData.Instance.LoginType == 1)
            {
                // Requests at most 20 friends. The completion handler is attached before the
                // request is sent and removes itself when it runs.
                int limit = 20;
                _requestProfilePictureCounter = 0;

                SA_Singleton<SPFacebook>.Instance.OnFriendsDataRequestCompleteAction += OnFriendsDataRequestCompleteAction;

                Debug.Log("send request data friend to facebook");
                SA_Singleton<SPFacebook>.Instance.LoadFrientdsInfo(limit);
            }
            else
            {
                LoadingNotificationManager.Instance.CloseNotification();
                MainMenuNavigation.Instance.OpenFriendListWindow();
                Debug.LogError("login not as facebook, request friend fail");
            }
        }

        /// <summary>
        /// Rebuilds _friendList from the plugin's friends, using the ids as placeholder names, and
        /// shows the list. It then starts one profile image load per frame, and finally asks for
        /// the display names and online status of all ids together.
        /// </summary>
        private IEnumerator DoFriendListRequestInRoom()
        {
            List<FacebookUserInfo> friendListFB = SA_Singleton<SPFacebook>.Instance.friendsList;
            if (friendListFB != null)
            {
                _friendList.Clear();
                _friendIndexDictionary.Clear();
                int friendListCount = friendListFB.Count;

                for (int i = 0; i < friendListCount; i++)
                {
                    FriendList tempFriend = new FriendList();
                    tempFriend.FbId = friendListFB[i].id;
                    tempFriend.Name = tempFriend.FbId;
                    tempFriend.IsOnline = false;
                    _friendList.Add(tempFriend);
                    // Dictionary.Add throws on a repeated key, so every friend id in the plugin's
                    // list must be distinct.
                    _friendIndexDictionary.Add(tempFriend.FbId, _friendList.IndexOf(tempFriend));
                }

                _friendListManager.InviteFriendAction = InviteFriend;
                _friendListManager.ShowFriendList(_friendList.ToArray(), _seatIndex);

                Debug.Log("load " + friendListCount + " profil picture");

                for (int i = 0; i < friendListCount; i++)
                {
                    FacebookUserInfo friendFacebook = friendListFB[i];
                    friendFacebook.OnProfileImageLoaded += OnProfileImageInviteLoaded;
                    friendFacebook.LoadProfileImage(FacebookProfileImageSize.normal);
                    // Spreads the image requests at one per frame, so with 20 friends the status
                    // requests go out 20 frames later.
                    yield return null;
                }

                //request get friend status
                if (friendListCount > 0)
                {
                    string[] listFbId = new string[friendListCount];
                    // sendId is built only for the log line below.
                    string sendId = string.Empty;
                    for (int i = 0; i < friendListCount; i++)
                    {
                        sendId = sendId + _friendList[i].FbId + ", ";
                        listFbId[i] = _friendList[i].FbId;
                    }

                    _fbUserNameRequest.SendRequest(listFbId);

                    _networkControllerClient.GetFacebookFriendOnline(listFbId);
                    Debug.Log("send get facebook status online : " + sendId);
                }
                else
                {
                    Debug.Log("no friend");
                    LoadingNotificationManager.Instance.CloseNotification();
                    MainMenuNavigation.Instance.OpenFriendListWindow();
                }
            }
            else
            {
                LoadingNotificationManager.Instance.CloseNotification();
                MainMenuNavigation.Instance.OpenFriendListWindow();
                Debug.LogError("friend list null, request friend fail");
            }
        }

        /// <summary>
        /// Inside a game room, the player must leave first: the request is stored, LeaveRoom is
        /// called, and OnStateChanged sends the request when the lobby state arrives. An invitation
        /// from someone already in this room is ignored. Outside a room, the invitation is accepted
        /// directly.
        /// </summary>
        private void AcceptInvitation(InvitationRequest invitation)
        {
            Debug.Log("accept invitation");

            _invitationManager.CloseInvitation();

            if (_networkControllerClient.State == NetworkController.NetworkState.OnGame)
            {

                ActorProperties[] actors = ListPlayer;
                int playerLength = actors.Length;

                bool isSameRoom = false;

                for (int i = 0; i < playerLength; i++)
                {
                    if (invitation.InviteUserID == actors[i].UserID)
                    {
                        isSameRoom = true;
                        break;
                    }
                }

                if (!isSameRoom)
                {
                    LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                    _isAcceptInvitation = true;
                    _acceptInvitationRequest = invitation;
                    LeaveRoom();
                }
                else
                {
                    Debug.LogError("invitation canceled already same room");
                }
            }
            else
            {
                LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                _networkControllerClient.AcceptInvitation(invitation);
            }
            // Set on every path, so InvitationWatcher moves on to the next invitation.
            _isConfirmInvitationDone = true;
        }

        private void DeclineInvitation(InvitationRequest invitation)
        {
            Debug.Log("decline invitation");
            _networkControllerClient.DeclineInvitation(invitation);
            _isConfirmInvitationDone = true;
            _invitationManager.CloseInvitation();
        }

        /// <summary>
        /// Detaches itself so a later friend request does not run this handler twice. On error, the
        /// friend window opens without new data.
        /// </summary>
        private void OnFriendsDataRequestCompleteAction(FB_APIResult res)
        {
            Debug.Log("on friends data request complete");

            SA_Singleton<SPFacebook>.Instance.OnFriendsDataRequestCompleteAction -= OnFriendsDataRequestCompleteAction;

            if (string.IsNullOrEmpty(res.Error))
            {
                StartCoroutine(DoFriendListRequestInRoom());
            }
            else
            {
                LoadingNotificationManager.Instance.CloseNotification();
                MainMenuNavigation.Instance.OpenFriendListWindow();
                Debug.LogError(res.Error + " request friend fail");
            }
        }

        /// <summary>
        /// Loads the single player scene by name, which destroys this MenuController and runs
        /// OnDestroy.
        /// </summary>
        public void StartSingleGame()
        {
            Debug.Log("StartSingleGame");
            CangkulanAnalytics.SendPlayGameAnalytics("SinglePlayer");
            Application.LoadLevel("SinglePlayer");
        }

        /// <summary>
        /// If the client is already in the lobby, the lobby is redrawn from the stored rooms.
        /// Otherwise the player is either sent to the lobby or, if still marked as in a game, into
        /// the rejoin flow.
        /// </summary>
        public void JoinLobby()
        {
            Debug.Log("is connected " + LoginManager.Instance.IsConnected);
            if (LoginManager.Instance.IsConnected)
            {
                if (_networkControllerClient.State == NetworkController.NetworkState.OnLobby)
                {
                    GoToLobby();
                }
                else
                {
                    // Cleared so the first room list that arrives after joining the lobby redraws
                    // the view.
                    _hasRefreshRoom = false;

                    //check is player still in game
                    bool isPlayerstillInGame = MyDataManager.Instance.IsPlayerStillInGame;

                    if (!isPlayerstillInGame)
                    {
                        LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                        _networkControllerClient.JoinLobby();
                    }
                    else
                    {
                        FirstTimeRejoin();
                    }
                }
            }
            else
            {
                _goOnlinePanel.SetActive(true);
            }
        }

        public void FacebookLogin()
        {
            LoginManager.Instance.FacebookLogin();
        }

        public void CollectDailyLogin()
        {
            MainMenuNavigation.Instance.CloseDailyLoginRewardWindow();
        }

        public void OpenSettingWindow()
        {
            Debug.Log("open setting window");
            SettingManager.Instance.OpenWindow();
        }

        [SerializeField] private GameObject _goOnlinePanel;
        
        public void OpenLeaderboardWindow()
        {
            if (LoginManager.Instance.IsConnected)
            {
                _leaderboardManager.OpenLeaderboardWindow();
            }
            else
            {
                _goOnlinePanel.SetActive(true);
            }
        }

        public void OpenDailyQuestWindow()
        {
        }

        public void OpenShopWindow(int tab)
        {
            Debug.Log("open shop window, tab " + tab);

            if (LoginManager.Instance.IsConnected)
            {
                _shopManager.OpenShopWindow(tab);
            }
            else
            {
                _goOnlinePanel.SetActive(true);
            }
        }

        public void OpenProfile()
        {
            Debug.Log("open profile");
            MyDataViewer.Instance.OpenFullProfile(MyData.Instance.LoginType == 1);
        }

        public void OpenOtherProfile()
        {
            Debug.Log("open other profile");
        }

        public void CloseProfile()
        {
            Debug.Log("close profile");
            MyDataViewer.Instance.CloseFullProfile();
        }

        public void GuestToFacebookLogin()
        {
            Debug.Log("guest to facebook login click");
            CloseProfile();
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
            
            LoginManager.Instance.GuestToFacebookLogin();
        }

        public void StartMatchMaking()
        {
            Debug.Log("start match making");
            _networkControllerClient.AutoMatchMaking(true);
            _matchMakingLoading.SetActive(true);
        }

        public void StopMatchMaking()
        {
            Debug.Log("stop match making");
            _networkControllerClient.AutoMatchMaking(false);
            _matchMakingLoading.SetActive(false);
        }

        public void OpenInstructionWindow()
        {
            InstructionManager.Instance.OpenInstructionWindow();
        }

        /// <summary>
        /// Shows the level-up bonus and clears GameManager.IsLevelup, so the screen appears once
        /// per level-up.
        /// </summary>
        public void LevelUp()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("LevelUpScreen");
            _levelUpViewer.UpdateView(GameManager.BonusGemLevelUp);
            GameManager.IsLevelup = false;
            SFXManager.Instance.PlaySound(SFX.LevelUp);
        }

        public void CloseLevelUp()
        {
            _levelUpViewer.ClosePanel();
            CangkulanAnalytics.SendCurrentScreenAnalytics("MainMenuScreen");
        }

        /// <summary>
        /// A seat equal to MySeatIndex opens the player's own profile. Any other seat looks up its
        /// occupant and shows that player's data, and an empty seat is only logged.
        /// </summary>
        public void OpenProfileInRoom(int seatIndex)
        {
            Debug.Log("open profile in room " + seatIndex);

            if(seatIndex == MySeatIndex)
            {
                OpenProfile();
            }
            else
            {
                ActorProperties actorProperties = FindActorPropertiesBySeatIndex(ListPlayer, seatIndex);
                if(actorProperties != null)
                {
                    OtherData otherData = new OtherData(actorProperties);
                    _otherProfileViewer.UpdateView(otherData);
                }
                else
                {
                    Debug.LogError("data not found error");
                }
            }
            
        }

        public void CloseOtherProfile()
        {
            _otherProfileViewer.CloseWindow();
        }

        public void GoOnlineMode()
        {
            Debug.Log("go online mode");
            _goOnlinePanel.SetActive(false);
            CloseProfile();
            LoginManager.Instance.TryAgain();
        }

        public void CancelGoOnline()
        {
            _goOnlinePanel.SetActive(false);
        }

        [SerializeField]
        private GameObject _gemNotEnoughPanel;

        public void AcceptBuyGemNotEnough()
        {
            Debug.Log("BuyGemNotEnough");
            _gemNotEnoughPanel.SetActive(false);
            OpenShopWindow(2);
        }

        public void CancelBuyGemNotEnough()
        {
            Debug.Log("BuyGemNotEnough");
            _gemNotEnoughPanel.SetActive(false);
        }

        /// <summary>
        /// Gives up the game. The saved in-game marker and IsRejoin are cleared before
        /// reconnecting, so the reconnect is handled as a normal session.
        /// </summary>
        public void CancelRejoin()
        {
            Debug.Log("leave game");
            MyDataManager.Instance.SaveInGameState(false);
            LoadingNotificationManager.Instance.ShowNotification("Mengecek koneksi...");
            GameManager.IsRejoin = false;
            _rejoinNotification.SetActive(false);
            LoginManager.Instance.ConnectCurrentSession();
        }

        /// <summary>
        /// Reconnects with IsRejoin set and the timer running before WatchRejoinTimeout starts, so
        /// the watcher sees a rejoin in progress. OnMyActorUpdated then sends JoinLobby once the
        /// connection reports Connected.
        /// </summary>
        public void Rejoin()
        {
            Debug.Log("rejoin");

            Debug.Log("send connect rejoin");
            _rejoinNotification.SetActive(false);
            LoadingNotificationManager.Instance.ShowNotification("Mengecek koneksi...");
            GameManager.IsRejoin = true;
            TimeoutManager.Instance.StartTimer();
            LoginManager.Instance.ConnectCurrentSession();
            StartCoroutine(WatchRejoinTimeout());
        }

        [SerializeField] UnityEngine.GameObject _matchMakingLoading;
        [SerializeField] UnityEngine.GameObject _rejoinNotification;

        /// <summary>
        /// Waits while the rejoin is running, the timer has not run out and the client is not
        /// disconnected. If the rejoin ended some other way, it does nothing. A disconnect before
        /// the timeout shows the popup and stops the timer, and a timeout disconnects if needed and
        /// then shows the popup.
        /// </summary>
        private IEnumerator WatchRejoinTimeout()
        {
            Debug.LogFormat("watch timeout isTimeup : {0}, isrejoin : {1}", TimeoutManager.Instance.IsTimeup, GameManager.IsRejoin);
            while (!TimeoutManager.Instance.IsTimeup && (GameManager.IsRejoin && _networkControllerClient.State != NetworkController.NetworkState.Disconnected))
            {
                Debug.Log("waiting time is up");
                yield return null;
            }

            if (GameManager.IsRejoin)
            {
                if (!TimeoutManager.Instance.IsTimeup)
                {
                    if(_networkControllerClient.State == NetworkController.NetworkState.Disconnected || _networkControllerClient.State==NetworkController.NetworkState.Disconnecting)
                    {
                        ShowRejoinPopup();
                        TimeoutManager.Instance.StopTimer();
                    }

                }
                else
                {
                    if (_networkControllerClient.State != NetworkController.NetworkState.Disconnected && _networkControllerClient.State != NetworkController.NetworkState.Disconnecting)
                    {
                        _networkControllerClient.Disconnect();
                    }
                    ShowRejoinPopup();
                }
            }

            Debug.Log("watcher done");
        }

        private void ShowRejoinPopup()
        {
            LoadingNotificationManager.Instance.CloseNotification();
            _rejoinNotification.SetActive(true);
        }

        /// <summary>
        /// Starts a rejoin for a player the server still counts as in a game. The flag and the
        /// OnCantJoinRoom handler are set before JoinLobby, so the lobby state and a failed join
        /// are both handled as part of the rejoin.
        /// </summary>
        private void FirstTimeRejoin()
        {
            LoadingNotificationManager.Instance.ShowNotification("Status anda sedang dalam permainan, Sedang dalam proses rejoin");

            Debug.Log("subscribe OnCantJoinRoom");
            GameManager.IsRejoin = true;
            _networkControllerClient.OnCantJoinRoom += OnCantJoinRoom;

            Debug.Log("send join lobby rejoin");                
            TimeoutManager.Instance.StartTimer();
            StartCoroutine(WatchRejoinTimeout());
            _networkControllerClient.JoinLobby();
        }

        /// <summary>
        /// Puts the winner at index 0 and the other players after it in the order received. The
        /// winner gets gains and the win streak, and the others get negated losses. For example,
        /// actors [A, B, C] with B winning give [B, A, C]. More results than seats returns null.
        /// </summary>
        private GameResultData[] ConvertGameResultData(GameResult results)
        {
            int resultLength = results.Actors.Count;
            Debug.Log("result length " + resultLength);
            GameResultData[] gameResult = null;

            if (resultLength <= _playerNumber)
            {
                gameResult = new GameResultData[resultLength];
                int recordNumber = 1;
                int recordIndex;
                GameResultData temp;
                ActorResult player;
                for (int i = 0; i < resultLength; i++)
                {
                    player = results.Actors[i];

                    // recordNumber only advances for players who did not win, so they fill slots
                    // 1, 2 and 3 wherever the winner appears in the list.
                    if (player.ActorNumber == results.WinnerActor.ActorNumber)
                    {
                        recordIndex = 0;
                    }
                    else
                    {
                        recordIndex = recordNumber;
                        recordNumber++;
                    }

                    temp = new GameResultData();
                    temp.Name = player.ActorName;
                    temp.Exp = player.GetExp;
                    temp.ProfilePicture = _facebookProfilePictureLoader.GetPicture(player.FBID);
                    if (recordIndex == 0)
                    {
                        temp.Gem = player.GetGem;
                        temp.GemBonus = player.GetGemBonus;
                        temp.WinningStreak = results.WinStreak;
                    }
                    else
                    {
                        // Losses are stored as negative numbers, so a loss of 40 gems becomes -40,
                        // and the penalty is handled the same way.
                        temp.Gem = -1*player.LoseGem;
                        temp.GemBonus = -1 * player.LoseGemPenalty;
                    }

                    if (temp.ProfilePicture != null)
                    {
                        Debug.Log("actor id : " + player.ActorNumber + ", fb id : " + player.FBID + ", " + temp.ProfilePicture.name);
                    }
                    else
                    {
                        Debug.Log("actor id : " + player.ActorNumber + ", fb id : " + player.FBID + ", picture null");
                    }
                    gameResult[recordIndex] = temp;
                }
            }
            else
            {
                Debug.LogError("jumlah result melewati batas");
            }

            return gameResult;
        }

        /// <summary>
        /// Ends any rejoin attempt: clears the cant-join handler, the flag, the timer and the saved
        /// in-game marker.
        /// </summary>
        private void RejoinDoneAction()
        {
            _networkControllerClient.OnCantJoinRoom -= OnCantJoinRoom;
            GameManager.IsRejoin = false;
            TimeoutManager.Instance.StopTimer();
            MyDataManager.Instance.SaveInGameState(false);

            LoadingNotificationManager.Instance.CloseNotification();
        }

        public void CloseResultPanel()
        {
            _gameResultViewer.ClosePanel();
        }

        #region reward

        /// <summary>
        /// StopCoroutine by name stops a watcher that was also started by name, so only one
        /// RewardWatcher runs at a time. The new watcher waits for the first OnRewardsUpdated
        /// before it polls.
        /// </summary>
        public void OpenRewardWindow()
        {
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
            
            _isRewardUpdated = false;
            StopCoroutine("RewardWatcher");
            _rewardWathcerCoroutine = StartCoroutine("RewardWatcher");
            GetMoreRewards();
        }

        public void CloseRewardWindow()
        {            
            StopCoroutine(_rewardWathcerCoroutine);
            _rewardManager.ClearList();
            _rewardListViewManager.CloseClaim();
        }

        /// <summary>
        /// Called by the manager after each page, and directly from GetMoreRewards when nothing is
        /// left to fetch. The list is shown only once HasMoreData is false.
        /// </summary>
        private void OnRewardsUpdated()
        {
            Debug.Log("OnRewardsUpdated");
            _isRewardUpdated = true;
            if (!_rewardManager.HasMoreData)
            {
                Debug.LogFormat("Reward Update, Data Amount : {0}", _rewardManager.Rewards.Length);

                _rewardListViewManager.ShowRewardList(_rewardManager.Rewards);
                LoadingNotificationManager.Instance.CloseNotification();
            }
        }

        private void OnRewardReadyToClaim()
        {
            Debug.Log("OnRewardReadyToClaim");
            LoadingNotificationManager.Instance.CloseNotification();
            _rewardListViewManager.OpenDetail(_rewardWantToClaim);
        }

        /// <summary>
        /// Restores the music muted by ClaimReward and closes the detail, which also reloads the
        /// reward list.
        /// </summary>
        private void OnRewardFailedToClaim(int type, int errorCode)
        {
            Debug.LogFormat("OnRewardFailedToClaim, Type : {0}, ErrorCode : {1}", type, errorCode);
            LoadingNotificationManager.Instance.CloseNotification();
            WarningNotificationManager.Instance.ShowNotification(string.Format("Gagal Claim, Error : {0} ", errorCode));
            BGMManager.Instance.Source.volume = _tempVolumeBGM;
            CloseDetail();
        }

        /// <summary>
        /// Also runs when a video ends. In both cases the saved music volume comes back and the
        /// processing popup stays open until AcceptRewardProcessingMessage closes it.
        /// </summary>
        private void OnInterstitialClosed()
        {
            Debug.Log("OnInterstitialClosed");
            BGMManager.Instance.Source.volume = _tempVolumeBGM;

            _rewardProcessingPopup.SetActive(true);
        }

        [SerializeField] private GameObject _rewardProcessingPopup;

        /// <summary>
        /// The current volume is saved for every claim but muted only for interstitial and video
        /// rewards. The detail closes before DoClaim is called.
        /// </summary>
        private void ClaimReward(RewardData reward)
        {
            Debug.LogFormat("Claim Reward Id : {0}, Type : {1}", reward.Id, reward.Type);

            _tempVolumeBGM = BGMManager.Instance.Source.volume;
            if(reward.Type == RewardData.RewardType.Interstitial || reward.Type == RewardData.RewardType.Video)
            {
                BGMManager.Instance.Source.volume = 0;
            }
            CloseDetail();
            _rewardManager.DoClaim();
        }

        private void StartToClaim(RewardData reward)
        {
            Debug.Log("StartToClaim");
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
            _rewardWantToClaim = reward;
            _rewardManager.StartClaim(_rewardWantToClaim);
        }

        /// <summary>
        /// Closing the detail also clears and reloads the reward list, so the list reflects any
        /// claim just made.
        /// </summary>
        public void CloseDetail()
        {
            _rewardListViewManager.CloseDetail();
            _rewardManager.ClearList();
            GetMoreRewards();
        }

        /// <summary>
        /// With nothing more to fetch, OnRewardsUpdated is called directly so the current list is
        /// shown.
        /// </summary>
        private void GetMoreRewards()
        {
            if (_rewardManager.HasMoreData)
            {
                _rewardManager.GetMoreRewards();
            }
            else
            {
                OnRewardsUpdated();
            }
        }

        /// <summary>
        /// A successful reply with an empty or null list shows nothing. A failed reply closes the
        /// loading popup and shows the error code.
        /// </summary>
        private void OnClaimRewardRequestComplete(GetRewardActionResult result)
        {
            Debug.Log("OnClaimRewardRequestComplete");
            if (result.IsSuccess)
            {
                if (result.RewardList != null)
                {
                    Debug.LogFormat("Reward Length : {0}", result.RewardList.Length);
                    if (result.RewardList.Length > 0)
                    {
                        StartCoroutine(ShowReward(result.RewardList));
                    }
                }
                else
                {
                    Debug.Log("Reward List Null");
                }
            }
            else
            {
                LoadingNotificationManager.Instance.CloseNotification();
                WarningNotificationManager.Instance.ShowNotification(string.Format("Error : {0}", result.ErrorCode));
            }
        }

        /// <summary>
        /// Shows each granted amount in turn and adds it to MyData.Gem right away. It waits for
        /// AcceptRewardClaim and pauses 0.1 s before the next amount, so one confirmation closes
        /// only one panel.
        /// </summary>
        private IEnumerator ShowReward(int[] rewardList)
        {
            int i = 0;
            while(i < rewardList.Length)
            {
                _isAcceptReward = false;
                _successClaimReward.OpenPanel(string.Format("Selamat! \n Claim reward berhasil, Kamu mendapat : {0} gem", rewardList[i]));

                MyData.Instance.Gem += rewardList[i];
                while (!_isAcceptReward)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.1f);
                i++;
            }
        }

        [SerializeField] private BuyGemSuccessViewer _successClaimReward;

        public void AcceptRewardClaim()
        {
            _successClaimReward.ClosePanel();
            _isAcceptReward = true;
        }

        public void AcceptRewardProcessingMessage()
        {
            _rewardProcessingPopup.SetActive(false);
        }

        /// <summary>
        /// Polls the claim request on a slowing schedule: 6 waits of 10 s, 2 of 30 s, 2 of 60 s and
        /// 3 of 300 s, 1140 s in all. A request is sent before each wait and once more after the
        /// last wait, 14 requests in total.
        /// </summary>
        private IEnumerator RewardWatcher()
        {
            Debug.Log("Start Watch");
            while (!_isRewardUpdated)
            {
                yield return null;
            }

            _isWatchReward = true;
            int tenSecCounter = 6;
            int thirtySecCounter = 2;
            int oneMinuteCounter = 2;
            int fiveMinuteCounter = 3;
            while (_isWatchReward)
            {
                Debug.Log("Still Watch");
                _claimRewardRequest.SendRequest();
                
                if (tenSecCounter > 0)
                {
                    tenSecCounter--;
                    Debug.Log("Wait 10 sec");
                    yield return new WaitForSeconds(10);
                }
                else if (thirtySecCounter > 0)
                {
                    thirtySecCounter--;
                    Debug.Log("Wait 30 sec");
                    yield return new WaitForSeconds(30);
                }
                else if (oneMinuteCounter > 0)
                {
                    oneMinuteCounter--;
                    Debug.Log("Wait One Minute");
                    yield return new WaitForSeconds(60);
                }
                else if (fiveMinuteCounter > 0)
                {
                    Debug.Log("Wait 5 Minute");
                    fiveMinuteCounter--;
                    yield return new WaitForSeconds(300);
                }
                else
                {
                    Debug.Log("Done");
                    _isWatchReward = false;
                }
            }
            Debug.Log("Watch Done");
        }

        /// <summary>
        /// A currentGem of 0 is reported as a failed request. Any other value shows
        /// _rewardWantToClaim.Point as the amount gained.
        /// </summary>
        private void OnWatchAdCompletedAction(int currentGem)
        {

            if (currentGem == 0)
            {
                WarningNotificationManager.Instance.ShowNotification("Request Gagal");
            }
            else
            {
                _successClaimReward.OpenPanel(string.Format("Selamat! \n Claim reward berhasil, Kamu mendapat : {0} gem", _rewardWantToClaim.Point));
            }
        }

        /// <summary>
        /// Handled the same way as OnWatchAdCompletedAction: 0 means the request failed, and
        /// anything else shows the reward's Point.
        /// </summary>
        private void OnWatchInterstitialCompletedAction(int currentGem)
        {
            if (currentGem == 0)
            {
                WarningNotificationManager.Instance.ShowNotification("Request Gagal");
            }
            else
            {
                _successClaimReward.OpenPanel(string.Format("Selamat! \n Claim reward berhasil, Kamu mendapat : {0} gem", _rewardWantToClaim.Point));
            }
        }

        #endregion
    }
}
