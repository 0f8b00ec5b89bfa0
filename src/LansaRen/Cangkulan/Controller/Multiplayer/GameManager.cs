/*
 * Runs the client side of a four-seat card game scene. NetworkController events either write state
 * directly while the initial deal is still being gathered, or become coroutines queued for
 * EventWatcher, which runs them one at a time so queued animations never overlap.
 * GetViewIndexBaseDataIndex rotates server seat indices so the local player is always view slot 0.
 * CardOnHands, the local hand, the play area, the current turn and the booster flags are shared by
 * all handlers, and PlayerTurn resets the flags at each turn start. Leaving and restarting go
 * through an optional interstitial ad whose close callback picks the network action.
 */
using Assets.Scripts.Connectors.Operations;
using Cangkulan.Controller;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CangkulanServer.Operations;
using LansaRen.Cangkulan.Controller;
using LansaRen.Cangkulan.Controller.Menu;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using LansaRen.Cangkulan.Controller.HttpRequest;
using LansaRen.Cangkulan.View.Multiplayer;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    /// <summary>
    /// Awake subscribes and OnDestroy unsubscribes the same twenty network handlers plus the
    /// profile picture and ad callbacks, so a handler added to one list has to be removed in the
    /// other as well.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Cached NetworkController singleton, used for every request to the server and for
        /// removing the handlers in OnDestroy.
        /// </summary>
        private NetworkController _networkControllerClient;

        /// <summary>
        /// Static so it survives scene reloads: Awake resets it to -1 only for a fresh game, while
        /// a rejoin keeps it until PlayerOnGameRoom looks it up again. -1 means not yet known;
        /// WaitingPlayerReady waits on it and OnCardUpdated refuses to run without it.
        /// </summary>
        [SerializeField]
        private static int _mySeatIndex;
        /// <summary>
        /// Players as the server lists them. Position in this array is not the seat: OnTurnChanged
        /// receives an index into it and converts it through SeatIndex. Static and reset to null
        /// only for a fresh game, so a rejoin starts with the old list.
        /// </summary>
        [SerializeField]
        private static ActorProperties[] _listPlayer;
        /// <summary>
        /// View-side arrays from here on are indexed by view slot, not seat: slot 0 is the local
        /// player (PlayerCardView[0] is cast to PlayerCardsViewer) and slots 1 to 3 are cast to
        /// EnemyCardsViewer.
        /// </summary>
        public PlayerViewer[] PlayerView;
        public CardsViewer[] PlayerCardView;
        public TimeViewer[] PlayerTimeView;
        public ChatViewer[] PlayerChatView;
        public DeckViewer DeckView;
        public CardFactory Factory;
        public PlayAreaViewer[] PlayAreaViewer;
        public PlayAreaViewer FirstPlayAreaViewer;
        public PlayerGlowViewer[] PlayerGlowViewer;
        public TempCardsViewer TempCardView;
        /// <summary>
        /// Per view slot; the "Cangkul" trigger plays once per drawn card and "Put" once per card
        /// an opponent plays.
        /// </summary>
        public Animator[] CardAnim;
        /// <summary>
        /// Per view slot; the "ShowEffect" bool marks a hand that has dropped to one card and is
        /// cleared when that hand grows again.
        /// </summary>
        public Animator[] LastCardAnim;
        /// <summary>
        /// Per view slot; the "Draw" trigger animates a player picking up the whole play area.
        /// </summary>
        [SerializeField]
        private Animator[] _takeCardFromPlayAreaAnim;
        /// <summary>
        /// Reparented under PlayersTransform of a view slot to mark who starts the first round or
        /// who won a round; PlayerTurn hides it when the next timer starts.
        /// </summary>
        public Animator FirstTurnAnim;
        public GameObject SelectTypePanel;
        public GameObject BoosterEffectPanel;
        [SerializeField]
        private GameObject _wildCardEffect;
        [SerializeField]
        private GameObject _addRoundEffect;
        [SerializeField]
        private GameObject _warningLeaveGameNotification;
        [SerializeField]
        private GameObject _gemNotEnoughPanel;
        public Transform[] PlayersTransform;
        public GameObject DrawButton;
        public Image BoosterEffectImage;
        [SerializeField]
        private Image _selecTypeImage;
        /// <summary>
        /// Indexed by the Booster enum value in ShowBoosterEffect and by the card type minus 4 in
        /// SelectPlayType.
        /// </summary>
        public Sprite[] BoosterCardSprite;
        [SerializeField]
        private ExchangeViewer _exchangeViewManager;
        [SerializeField]
        private GameResultMultiplayerViewer _gameResultViewer;
        [SerializeField]
        private Animator _balanceAnimation;
        [SerializeField]
        private Transform _backgroundHolder;
        [SerializeField]
        private SleeveViewer _sleeveViewer;
        [SerializeField]
        private GameObject _rejoinNotification;

        /// <summary>
        /// Card object put on the table as soon as the local player plays, before the server
        /// confirms; PutCardAnimation rewrites its sprite if the server reports a different card.
        /// </summary>
        private GameObject _putCardObject;
        [SerializeField]
        private GameObject _firstDrawCardAnimation;

        [SerializeField]
        private GameObject _rejoinGameIsDonePanel;

        /// <summary>
        /// Play type picked through ChooseType, or -1 while none is picked; SelectPlayType waits on
        /// it and the local turn start resets it to -1.
        /// </summary>
        private int _selectedChangeType;
        /// <summary>
        /// Actor number picked on the exchange panel, or -1 while none is picked; SelectExchange
        /// waits on it and sends it.
        /// </summary>
        private int _selectedExchange;

        public GameViewManager GVManager;
        public ChatManager CManager;
        public EmoticonManager EmotManager;
        public QuickChatManager QuickChatManager;
        [SerializeField]
        private AnimationManager _animationManager;
        [SerializeField]
        private AlertTimerSoundManager _alertManager;

        public int Winner;
        /// <summary>
        /// Seat index of the player whose turn is running; CurrentTurnView is the same player's
        /// view slot, which the glow, timer and put animation code use.
        /// </summary>
        public int CurrentTurn;
        public int CurrentTurnView;
        /// <summary>
        /// Hands with more cards than this are shown grouped by type, with one type expanded,
        /// instead of as a flat row; the check is repeated after every change to the local hand.
        /// </summary>
        public int MaxCardOnOwnerHand;
        public int SelectedCardIndex;
        public int Round;
        public int IndexPutCard;
        [SerializeField]
        private int _amountDeck;
        /// <summary>
        /// Card count per seat index. -1 means the seat has not reported yet, and IsAllPlayerReady
        /// holds the game back until no -1 is left.
        /// </summary>
        public int[] CardOnHands;
        /// <summary>
        /// Seconds left in the running turn; StartTimer counts it down from _playerTurnDuration,
        /// which Awake sets to 20.
        /// </summary>
        public float CurrentTime;
        [SerializeField]
        private float _playerTurnDuration;
        public CardType LastOpenCardTypeOwner;
        /// <summary>
        /// Type every played card has to follow, taken from the first card on the table; booster
        /// cards converted from server data get it as their BoosterType.
        /// </summary>
        public CardType CurrentPlayType;
        /// <summary>
        /// When true any card may be played: CanCurrentPlayerPutCard returns true and -1 is passed
        /// as the play type to the card action builders.
        /// </summary>
        public bool IsPlayAreaEmpty;
        /// <summary>
        /// True while no turn timer is running. PlayerTurn starts a timer only when it is true and
        /// then sets it false; StartTimer, SelectPlayType and SelectExchange stop waiting once it
        /// becomes true again, which DisablePlayer and the other-player turn end do.
        /// </summary>
        public bool IsWaitProcessDone;
        /// <summary>
        /// Set by PutCard and by DisablePlayer and handed to the grouped card builder; the local
        /// turn start clears it.
        /// </summary>
        public bool IsPutCard;
        public bool IsDrawCard;

        /// <summary>
        /// Client copy of the open cards. DoOnOpenCardUpdate spots a newly put card by comparing
        /// its count with the server's list, and a rejoin stores the whole list here for
        /// InitPlayAreaRejoin.
        /// </summary>
        private List<Card> _playArea;
        private GameObject _jokerCardObject;
        /// <summary>
        /// Coroutines queued by AddEvent and by OnGameResultUpdated; EventWatcher dequeues and runs
        /// them in order.
        /// </summary>
        private Queue<IEnumerator> _listEvent;
        private Queue<int> _playerTurnStartQueue;
        private Queue<int> _playerTurnDoneQueue;

        private IEnumerator _currentProcess;
        private bool _isEventIsMine = false;
        /// <summary>
        /// Set when a Balance or Exchange booster has just been put. While either is set, card
        /// count messages are collected for Balance or Exchange instead of being animated as draws
        /// or puts; every turn start clears both.
        /// </summary>
        private bool _isBalancedEffect = false;
        private bool _isExchangeEffect = false;
        /// <summary>
        /// The first open-card message holding a lone booster with an effect only sets this; the
        /// next one applies the chosen type and animates the put.
        /// </summary>
        private bool _isSelectType = false;
        private bool _isNotificationDone = false;
        private bool _isMyTurn = false;
        /// <summary>
        /// Keeps SelectExchange from opening the chooser twice in one turn.
        /// </summary>
        private bool _isOnExchangeAlreadyCalled = false;
        private bool _hasClearPlayArea = false;
        /// <summary>
        /// True once the local put has been shown, so DoOnCardUpdated skips the server's copy of
        /// the smaller hand and PutCardAnimation only corrects the predicted card; it also keeps
        /// StartTimer from playing the timeout sound.
        /// </summary>
        private bool _hasPlayerPutCard = false;
        /// <summary>
        /// True until the first deal has been gathered or, on rejoin, until the table is rebuilt.
        /// Meanwhile card and deck counts are written directly and AddEvent drops events unless it
        /// is the first round.
        /// </summary>
        private bool _isWaitingReady;
        /// <summary>
        /// True only for a fresh game until its first PlayerTurn; it lets AddEvent queue the
        /// dealing events before EventWatcher starts and makes DoOnOpenCardUpdate play the deal.
        /// </summary>
        private bool _isFirstRound;
        private bool _isAdLoaded;
        private bool _isRestartGame;
        private bool _isBoosterTypeMessageCome;
        private bool _isPlayerProfilePictureLoaded;
        /// <summary>
        /// Set when a card update says a hand grew from the open cards; the next round-win banner
        /// then animates the pickup instead of clearing the table, and the turn-end path drops the
        /// rounds still owed.
        /// </summary>
        private bool _isTakeCardFromPlayArea;
        /// <summary>
        /// Set by WaitingPlayerReady during a rejoin once every count is known; the next turn-end
        /// message then rebuilds the table instead of being queued.
        /// </summary>
        private bool _isReadyListenPlayerTurn = false;
        private bool[] _playerReady;
        /// <summary>
        /// New hand size from a deck draw update, written to CardOnHands by DrawCardAnimation after
        /// the draw animations.
        /// </summary>
        private int _amountCardAfterCangkul;
        /// <summary>
        /// New hand size from an update that took the open cards, written to CardOnHands by
        /// TakeCardFromPlayArea after its animation.
        /// </summary>
        private int _amoutnCardBeforeTakeFromPlayArea;
        /// <summary>
        /// Seats collected from card updates during an exchange; the first one filled in is treated
        /// as the player who put the booster and the second as the chosen one.
        /// _cardUpdateMessageExchangeCounter counts them, and Exchange runs at two.
        /// </summary>
        private int[] _seatIndexPlayerExchange = new int[2];
        private int _cardUpdateMessageExchangeCounter = 0;
        private int _readyPlayerCounter = 0;
        private int _waitingEvent;
        private int _winnerPlayer;
        private int _currentRound;
        /// <summary>
        /// Turns finished in the current lap of the table; CheckAddRound raises it at each turn end
        /// and starts over at _playerNumber. The pickup paths set it to -1 so the following
        /// increment gives 0.
        /// </summary>
        private int _numberPlayerHasTurn;
        /// <summary>
        /// Extra rounds still owed from AddRound boosters; CheckAddRound plays one per full lap and
        /// decrements it.
        /// </summary>
        private int _additionalRound;
        private int _seatIndexTakeCardFromPlayAreaEnemy;
        private int _takeCardFromPlayAreaEnemyAmount;
        private int _playerNumber;
        private Card _putCard;
        private List<Card> _myCard;
        private int _prevCardLength;
        private bool[] _updateNewCardBalanceListener;
        /// <summary>
        /// Running StartTimer enumerator, kept so PlayerTurn can stop it before starting a new one;
        /// StartTimer sets it back to null when it ends.
        /// </summary>
        private IEnumerator _timer;
        private bool _isGameDone = false;
        /// <summary>
        /// Static, so a value set before this scene loads is the one Awake and Start branch on.
        /// </summary>
        private static bool _isRejoin = false;
        private static bool _isLevelup = false;
        private bool _IsReadySelectType;
        private bool _isCancelRejoin;
        private bool _isConfirmGameIsDone;
        private bool _isTimeout = false;
        /// <summary>
        /// Shop item ids held as ObscuredInt; Start looks up the background prefab and the sleeve
        /// sprite by them, falling back to id -1.
        /// </summary>
        private static ObscuredInt _selectedSleeve;
        private static ObscuredInt _selectedBackground;
        /// <summary>
        /// Copy of the last card sent by PutCard; PutCardAnimation compares the server's card with
        /// it to decide whether the predicted object needs a new sprite.
        /// </summary>
        private Card _sendCard = null;
        private bool _isLeaveGame = false;
        /// <summary>
        /// Hand the server sent with a pickup of the open cards, kept until ShowWinnerRound runs
        /// TakeCardFromPlayArea.
        /// </summary>
        private CangkulanServer.Game.Card[] _takeFromPlayAreaCard;
        /// <summary>
        /// Filled by OnLevelUp together with _isLevelup and exposed through the static properties
        /// below.
        /// </summary>
        private static int _bonusGemLevelUp = 0;

        /// <summary>
        /// Static so the value set before this scene loads is the one Start reads; the setter only
        /// logs before storing.
        /// </summary>
        public static ObscuredInt SelectedSleeve
        {
            get { return GameManager._selectedSleeve; }
            set
            {
                Debug.Log("set multiplayer sleeve " + value);
                _selectedSleeve = value;
            }
        }

        public static ObscuredInt SelectedBackground
        {
            get { return GameManager._selectedBackground; }
            set
            {
                Debug.Log("set multiplayer background " + value);
                _selectedBackground = value;
            }
        }

        public static bool IsLevelup
        {
            get { return _isLevelup; }
            set
            {
                _isLevelup = value;
            }
        }

        public static int BonusGemLevelUp
        {
            get { return GameManager._bonusGemLevelUp; }
        }

        public static bool IsRejoin
        {
            set { GameManager._isRejoin = value; }
            get { return GameManager._isRejoin; }
        }

        void Awake()
        {
            Debug.Log("start multiplayer");
            Factory.InitPool();
            // Every per-seat array below is sized from this, so it has to be set first.
            _playerNumber = 4;
            _listEvent = new Queue<IEnumerator>();
            _updateNewCardBalanceListener = new bool[_playerNumber];
            _playerReady = new bool[_playerNumber];
            CardOnHands = new int[_playerNumber];
            // -1 per seat means nothing reported yet; IsAllPlayerReady waits until every seat has
            // a real count.
            for (int i = 0; i < _playerNumber; i++)
            {
                SetCardOnHands(i, -1);
            }
            _myCard = new List<Card>();
            _isGameDone = false;
            // Start in the gathering phase; IsWaitProcessDone true lets the first PlayerTurn with
            // status true start a timer.
            _isWaitingReady = true;
            IsWaitProcessDone = true;
            // CurrentTurn and the fields below start at -1 as unknown markers: WaitingPlayerReady
            // loops while _amountDeck or _mySeatIndex is -1, and on rejoin while _currentRound is
            // -1.
            CurrentTurn = -1;
            SelectedCardIndex = -1;
            _prevCardLength = -1;
            _amountDeck = -1;
            _currentRound = -1;
            // Turn length in seconds used by StartTimer; Awake runs after the inspector values are
            // loaded, so this value replaces any set there.
            _playerTurnDuration = 20;

            // A rejoin keeps the static player list and seat and skips the dealing animation; a
            // fresh game clears them and saves the in-game state as true, which ShowWinnerRound
            // and the leave paths set back to false.
            if (_isRejoin)
            {
                _isFirstRound = false;
            }
            else
            {
                Debug.Log("save ingame state to true");
                LansaRen.Cangkulan.Controller.Menu.MyDataManager.Instance.SaveInGameState(true);
                _listPlayer = null;
                _mySeatIndex = -1;
                _isFirstRound = true;
            }

            if (BGMManager.Instance != null)
            {
                BGMManager.Instance.PlaySound(BGM.InGame);
            }

            // OnDestroy removes exactly this set of handlers from the same instance.
            _networkControllerClient = NetworkController.Instance;
            _networkControllerClient.PlayerOnGameRoom += PlayerOnGameRoom;
            _networkControllerClient.OnStateChanged += OnStateChanged;
            _networkControllerClient.OnCardUpdated += OnCardUpdated;
            _networkControllerClient.OnOpenCardUpdated += OnOpenCardUpdated;
            _networkControllerClient.OnOtherCardUpdated += OnOtherCardUpdated;
            _networkControllerClient.OnTurnChanged += OnTurnChanged;
            _networkControllerClient.OnPopupCalled += OnPopupCalled;
            _networkControllerClient.OnDeckUpdated += OnDeckUpdated;
            _networkControllerClient.OnExchangeCard += OnExchangeCard;
            _networkControllerClient.OnChatUpdated += OnChatUpdated;
            _networkControllerClient.OnEmoticonUpdated += OnEmoticonUpdated;
            _networkControllerClient.OnQuickChatUpdated += OnQuickChatUpdated;
            _networkControllerClient.OnJokerChooseType += OnJokerChooseType;
            _networkControllerClient.OnGameResultUpdated += OnGameResultUpdated;
            _networkControllerClient.OnGameServerRestarted += OnGameServerRestarted;
            _networkControllerClient.OnErrorPopup += OnErrorPopup;
            _networkControllerClient.OnLevelUp += OnLevelUp;
            _networkControllerClient.OnCurrentRound += OnCurrentRound;
            _networkControllerClient.OnMyActorUpdated += OnMyActorUpdated;
            _networkControllerClient.OnCantJoinRoom += OnCantJoinRoom;
            FacebookProfilePictureLoader.Instance.OnProfilePictureLoaded += OnProfileImagePlayerOnRoomLoaded;

            GoogleMobileAd.SetInterstisialsUnitID("YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID", "YOUR_IOS_INTERSTITIAL_AD_UNIT_ID", string.Empty);
            // _isAdLoaded from these callbacks decides whether leaving, restarting or cancelling a
            // rejoin first shows an ad; OnInterstitialClosed then carries out the pending action.
            GoogleMobileAd.OnInterstitialLoaded += this.OnInterstitialLoaded;
            GoogleMobileAd.OnInterstitialFailedLoading += this.OnInterstitialFailedLoading;
            GoogleMobileAd.OnInterstitialClosed += this.OnInterstitialClosed;
            GoogleMobileAd.LoadInterstitialAd();

            // Chat, emoticon and quick-chat panels send straight through the network controller;
            // incoming messages come back through the matching On...Updated handlers.
            CManager.SendChatAction = new SendChatHandler(_networkControllerClient.SendChat);
            EmotManager.SendEmoticonAction = new SendEmoticonHandler(_networkControllerClient.SendEmot);
            QuickChatManager.SendQuickChatAction = new SendQuickChatHandler(_networkControllerClient.SendQuickChat);
        }

        void Start()
        {
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");

            // Id used when the selected background or sleeve is not found in the shop data.
            int defaultId = -1;

            Debug.Log("set background");
            BackgroundItem bgItem = ShopItemManager.Instance.GetBackgroundById((int)SelectedBackground);
            if (bgItem == null)
            {
                bgItem = ShopItemManager.Instance.GetBackgroundById(defaultId);
                Debug.LogError("bg null, not defined " + SelectedBackground);
            }
            GameObject bgObject = Instantiate(bgItem.BackgroundPrefab);
            bgObject.transform.SetParent(_backgroundHolder, false);

            Debug.Log("set sleeve");
            SleeveCardItem sleeveItem = ShopItemManager.Instance.GetCardSleeveById((int)SelectedSleeve);
            if (sleeveItem == null)
            {
                sleeveItem = ShopItemManager.Instance.GetCardSleeveById(defaultId);
                Debug.LogError("sleeve null, not defined " + SelectedSleeve);
            }
            Factory.SleeveCard = sleeveItem.SleevePicture;
            _sleeveViewer.UpdateSleeve(Factory.SleeveCard);

            // Hides the draw button and the enemies' card count texts until the game begins.
            DisableView();
            // Waits for players, seat, deck and counts, then starts EventWatcher, or on rejoin
            // arms the table rebuild.
            StartCoroutine(WaitingPlayerReady());
            // On rejoin the connection attempt is bounded by TimeoutManager through
            // WatchRejoinTimeout.
            if (_isRejoin)
            {
                StartCoroutine(WatchRejoinTimeout());
            }
        }

        void OnDestroy()
        {
            _networkControllerClient.PlayerOnGameRoom -= PlayerOnGameRoom;
            _networkControllerClient.OnStateChanged -= OnStateChanged;
            _networkControllerClient.OnCardUpdated -= OnCardUpdated;
            _networkControllerClient.OnOpenCardUpdated -= OnOpenCardUpdated;
            _networkControllerClient.OnOtherCardUpdated -= OnOtherCardUpdated;
            _networkControllerClient.OnTurnChanged -= OnTurnChanged;
            _networkControllerClient.OnPopupCalled -= OnPopupCalled;
            _networkControllerClient.OnDeckUpdated -= OnDeckUpdated;
            _networkControllerClient.OnExchangeCard -= OnExchangeCard;
            _networkControllerClient.OnChatUpdated -= OnChatUpdated;
            _networkControllerClient.OnEmoticonUpdated -= OnEmoticonUpdated;
            _networkControllerClient.OnQuickChatUpdated -= OnQuickChatUpdated;
            _networkControllerClient.OnJokerChooseType -= OnJokerChooseType;
            _networkControllerClient.OnGameResultUpdated -= OnGameResultUpdated;
            _networkControllerClient.OnGameServerRestarted -= OnGameServerRestarted;
            _networkControllerClient.OnErrorPopup -= OnErrorPopup;
            _networkControllerClient.OnLevelUp -= OnLevelUp;
            _networkControllerClient.OnCurrentRound -= OnCurrentRound;
            _networkControllerClient.OnMyActorUpdated -= OnMyActorUpdated;
            _networkControllerClient.OnCantJoinRoom -= OnCantJoinRoom;

            GoogleMobileAd.OnInterstitialLoaded -= this.OnInterstitialLoaded;
            GoogleMobileAd.OnInterstitialFailedLoading -= this.OnInterstitialFailedLoading;
            GoogleMobileAd.OnInterstitialClosed -= this.OnInterstitialClosed;
            FacebookProfilePictureLoader.Instance.OnProfilePictureLoaded -= OnProfileImagePlayerOnRoomLoaded;
        }

        /// <summary>
        /// Runs queued coroutines strictly in order: it yields on each one, so the next starts only
        /// when the current has finished, and polls once per frame while the queue is empty. It
        /// stops looping once _isGameDone is set, after the running coroutine ends.
        /// </summary>
        IEnumerator EventWatcher()
        {
            Debug.Log("start execute event event");
            while (!_isGameDone)
            {
                if (_listEvent.Count > 0)
                {
                    _currentProcess = _listEvent.Dequeue();
                    Debug.Log("current event : " + _currentProcess.ToString());
                    yield return StartCoroutine(_currentProcess);
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// During a rejoin, an actor update while connected is the cue to join the lobby; outside a
        /// rejoin it does nothing here.
        /// </summary>
        void OnMyActorUpdated(ActorProperties myActor)
        {
            if (_isRejoin)
            {
                if (_networkControllerClient.State == NetworkController.NetworkState.Connected)
                {
                    Debug.Log("connected, send join lobby");
                    _networkControllerClient.JoinLobby();
                }
            }
        }

        void OnStateChanged(NetworkController.NetworkState state)
        {
            switch (state)
            {
                case NetworkController.NetworkState.OnGame:
                    Debug.Log("on game");
                    break;
                case NetworkController.NetworkState.Connected:
                    break;
                case NetworkController.NetworkState.OnLobby:
                    Debug.Log("game manager on lobby");
                    // Reaching the lobby loads the main menu only after this client chose to leave
                    // and set _isLeaveGame; other lobby arrivals are not acted on here.
                    if (_isLeaveGame)
                    {
                        Debug.Log("leave game on lobby");
                        LoadingNotificationManager.Instance.CloseNotification();
                        Application.LoadLevel("MainMenu");
                    }
                    break;
                case NetworkController.NetworkState.Disconnecting:
                    break;
                // A disconnect always ends the scene, stopping the rejoin timeout first.
                case NetworkController.NetworkState.Disconnected:
                    Debug.Log("disconncted");
                    TimeoutManager.Instance.StopTimer();
                    Application.LoadLevel("MainMenu");
                    break;
            }
        }

        /// <summary>
        /// Takes the player list and finds the local seat. Fresh game: the first list is taken
        /// whatever its size and later ones only when they hold all four players, and the seat is
        /// looked up from a full list while it is still -1. Rejoin: only a full list is taken, and
        /// the seat is looked up again each time.
        /// </summary>
        void PlayerOnGameRoom(ActorProperties[] listPlayer, MyActorProperties myProperties)
        {
            Debug.Log("player on game room");

            if (listPlayer != null)
            {
                if (myProperties != null)
                {
                    Debug.Log("on player in game room, player length : " + listPlayer.Length);

                    if (!_isRejoin)
                    {
                        if (_listPlayer == null || (_listPlayer != null && listPlayer.Length == _playerNumber))
                        {
                            _listPlayer = listPlayer;
                            Debug.Log("before rejoin");
                            ShowActorId();
                        }
                    }
                    if (listPlayer.Length == _playerNumber)
                    {
                        if (_isRejoin)
                        {
                            _listPlayer = listPlayer;
                            Debug.Log("after rejoin");
                            ShowActorId();
                            _mySeatIndex = FindPlayerSeatIndexByActorNumber(myProperties.ActorNumber);
                            Debug.Log("rejoin, listplayer : " + _listPlayer.Length + " my seat index : " + _mySeatIndex);
                        }
                        else if (_mySeatIndex == -1)
                        {

                            _mySeatIndex = FindPlayerSeatIndexByActorNumber(myProperties.ActorNumber);
                            Debug.Log("my index founded = " + _mySeatIndex);
                        }
                    }
                    else
                    {
                        Debug.LogError("error player on game room " + listPlayer.Length + " expected : " + _playerNumber);
                    }
                }
                else
                {
                    Debug.LogError("actor null player on game room");
                }
            }
            else
            {
                Debug.LogError("list player null plyaer on game room");
            }
        }

        /// <summary>
        /// Before the game starts the local hand and its count are taken directly with no
        /// animation; afterwards the update is queued so it plays in order with other events. The
        /// seat has to be known first.
        /// </summary>
        void OnCardUpdated(CangkulanServer.Game.Card[] myCard, NetworkController.RecieveCardFrom from)
        {
            Debug.Log("on card update");
            if (myCard != null)
            {
                if (_mySeatIndex != -1)
                {
                    if (_isWaitingReady)
                    {
                        SetCardOnHands(_mySeatIndex, myCard.Length);
                        
                        CreateMyCard(myCard, true);
                    }
                    else
                    {
                        AddEvent(DoOnCardUpdated(myCard, from));
                    }
                }
                else
                {
                    Debug.LogError("seat index not inited, on card update failed");
                }
            }
            else
            {
                Debug.LogError("my card null on card updated");
            }
        }

        /// <summary>
        /// On rejoin the open cards are only stored for InitPlayAreaRejoin; otherwise they are
        /// queued for DoOnOpenCardUpdate. Boosters get CurrentPlayType as it is at conversion time.
        /// </summary>
        void OnOpenCardUpdated(CangkulanServer.Game.Card[] playArea)
        {
            if (playArea != null)
            {
                Debug.Log("on open card updated");

                if (_isRejoin)
                {
                    _playArea = ConvertCardFromServerToClientModel(playArea, CurrentPlayType);
                }
                else
                {
                    AddEvent(DoOnOpenCardUpdate(playArea));
                }
            }
            else
            {
                Debug.LogError("play area card null on open card updated");
            }
        }

        /// <summary>
        /// Same split as OnCardUpdated for another player's count: written straight into
        /// CardOnHands while gathering, queued afterwards.
        /// </summary>
        void OnOtherCardUpdated(ActorProperties actor, int cardNumber, NetworkController.RecieveCardFrom from)
        {
            Debug.Log("on other card updated");
            if (actor != null)
            {
                int actorNumber = actor.ActorNumber;
                int index = FindPlayerSeatIndexByActorNumber(actorNumber);
                if (index != -1)
                {
                    Debug.Log("on other card updated (actor number : " + actorNumber + ", card number : " + cardNumber + ", card on hands : " + CardOnHands[index] +
                        ")");
                    if (_isWaitingReady)
                    {
                        SetCardOnHands(index, cardNumber);
                    }
                    else
                    {
                        AddEvent(DoOnOtherCardUpdated(index, cardNumber, from));
                    }
                }
                else
                {
                    Debug.LogError("actor : " + actorNumber + " not found on other card updated failed");
                }
            }
            else
            {
                Debug.LogError("actor on other card update null");
            }
        }
        /// <summary>
        /// index points into _listPlayer and is turned into a seat through SeatIndex; status true
        /// starts that player's turn and false ends it.
        /// </summary>
        void OnTurnChanged(int index, bool status)
        {
            Debug.Log("OnTurnChanged, index : " + index + ", status : " + status);
            if (_listPlayer != null)
            {
                try
                {
                    // Rejoin rebuild: the first turn-end message after WaitingPlayerReady has
                    // gathered everything sets the current turn, leaves the gathering phase, draws
                    // the stored play area and all hands, and starts EventWatcher. That message
                    // itself is not queued as a turn.
                    if (_isRejoin && !status && _isWaitingReady && _isReadyListenPlayerTurn)
                    {
                        Debug.Log("OnTurnChanged, index : " + _listPlayer[index].SeatIndex + ", status : " + status);
                        CurrentTurn = _listPlayer[index].SeatIndex;
                        _isWaitingReady = false;
                        _isRejoin = false;
                        _isReadyListenPlayerTurn = false;
                        TimeoutManager.Instance.StopTimer();
                        InitPlayAreaRejoin(_playArea.ToArray(), CurrentTurn, _currentRound);
                        InitCardView();
                        StartCoroutine(EventWatcher());
                        LoadingNotificationManager.Instance.CloseNotification();
                        
                    }
                    else
                    {
                        AddEvent(PlayerTurn(_listPlayer[index].SeatIndex, status));
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    Debug.LogError("on turn change index : " + index + " has not defined yet");
                }                
            }
            else
            {
                Debug.Log("OnTurnChanged failed, _listPlayer null");
            }
        }

        /// <summary>
        /// Only WinRound acts: it queues the winner banner and, once the round number is known,
        /// counts one more round. Other popups are ignored here.
        /// </summary>
        void OnPopupCalled(ActorProperties actor, PopupType popupType, Popup popup)
        {
            Debug.Log("pop up");
            if (actor != null)
            {
                switch (popupType)
                {
                    case PopupType.PopupInfo:
                        switch (popup)
                        {
                            case Popup.WinRound:
                                Debug.Log("on popup called, actor : " + actor.ActorNumber);
                                _hasClearPlayArea = false;
                                int actorNumber = actor.ActorNumber;
                                int winnerIndex = FindPlayerSeatIndexByActorNumber(actorNumber);
                                if (winnerIndex != -1)
                                {
                                    
                                    AddEvent(ShowWinnerRound(winnerIndex));
                                
                                }
                                else
                                {
                                    Debug.LogError("winner player not found ");
                                }
                                
                                // _currentRound stays -1 until OnCurrentRound sets it, so rounds
                                // are counted only after that.
                                if (_currentRound != -1)
                                {
                                    _currentRound++;
                                }
                                break;
                            case Popup.WinGame:
                                break;
                            case Popup.ExchangeCard:
                                break;
                            case Popup.BalanceCard:
                                break;
                            case Popup.DoubleTurn:
                                break;

                        }
                        break;
                    case PopupType.PopupError:
                        break;
                }


            }
            else
            {
                Debug.LogErrorFormat("actor null on popup PopupType : {0}, Popup : {1}", popupType, popup);
            }
        }

        /// <summary>
        /// The server's deck count is only taken while gathering; after that the draw animations
        /// lower _amountDeck locally, one per card.
        /// </summary>
        void OnDeckUpdated(int amountCardOnDeck)
        {
            Debug.Log("on deck updated " + amountCardOnDeck);
            if (_isWaitingReady)
            {
                Debug.Log("waiting on deck done");
                _amountDeck = amountCardOnDeck;
                DeckView.UpdateView(_amountDeck);
            }
        }

        /// <summary>
        /// Chat, emoticon and quick-chat bubbles are shown at once in the sender's view slot,
        /// outside the event queue.
        /// </summary>
        void OnChatUpdated(int actorNumber, string message)
        {
            Debug.Log("on chat updated");
            int index = FindPlayerSeatIndexByActorNumber(actorNumber);
            if (index != -1)
            {
                int viewIndex = GetViewIndexBaseDataIndex(index);
                StartCoroutine(PlayerChatView[viewIndex].ShowChat(message));
            }
            else
            {
                Debug.LogError("actor : " + actorNumber + " not found on chat updated");
            }
        }

        public void OnEmoticonUpdated(int actorNumber, EmotCode code)
        {
            Debug.Log("on emoticon update");
            int index = FindPlayerSeatIndexByActorNumber(actorNumber);
            if (index != -1)
            {
                int viewIndex = GetViewIndexBaseDataIndex(index);
                StartCoroutine(PlayerChatView[viewIndex].ShowChat(code.Emoticon));
            }
            else
            {
                Debug.LogError("actor : " + actorNumber + " not found on emoticon updated");
            }
        }

        public void OnQuickChatUpdated(int actorNumber, QuickChatCode code)
        {
            Debug.Log("on emoticon update");
            int index = FindPlayerSeatIndexByActorNumber(actorNumber);
            if (index != -1)
            {
                int viewIndex = GetViewIndexBaseDataIndex(index);
                StartCoroutine(PlayerChatView[viewIndex].ShowChat(code.QuickChat));
            }
            else
            {
                Debug.LogError("actor : " + actorNumber + " not found on quick chat updated");
            }
        }

        /// <summary>
        /// Queued so the chooser opens only after any events queued before it have played.
        /// </summary>
        void OnExchangeCard()
        {
            Debug.LogWarning("exchange message coming");
            AddEvent(SelectExchange());
        }

        /// <summary>
        /// Only raises the flag; SelectPlayType waits for it before opening the type panel.
        /// </summary>
        void OnJokerChooseType()
        {
            Debug.LogWarning("on joker choose type");
            _IsReadySelectType = true;
        }

        /// <summary>
        /// Three routes: during a rejoin the result is shown at once and the rejoin ends; after a
        /// rejoin timeout the game-done panel is replaced by the result; otherwise it is queued so
        /// it plays after pending animations.
        /// </summary>
        void OnGameResultUpdated(GameResult result)
        {
            Debug.Log("on game result updated");
            if (result != null)
            {
                if (_isRejoin)
                {
                    _isRejoin = false;
                    TimeoutManager.Instance.StopTimer();
                    LoadingNotificationManager.Instance.CloseNotification();
                    StartCoroutine(ShowWinnerRound(result));
                }
                else if (_isTimeout)
                {
                    _isTimeout = false;
                    LoadingNotificationManager.Instance.CloseNotification();
                    _rejoinGameIsDonePanel.SetActive(false);
                    StartCoroutine(ShowWinnerRound(result));
                }
                else
                {
                    _listEvent.Enqueue(ShowWinnerRound(result));
                }
            }
            else
            {
                Debug.LogError("on game result updated failed, null");
            }
        }

        /// <summary>
        /// The server restarted the game: the menu is flagged through MenuController.IsRestartGame
        /// and the scene is left.
        /// </summary>
        void OnGameServerRestarted()
        {
            Debug.Log("on game server restarted");
            LoadingNotificationManager.Instance.CloseNotification();
            MenuController.IsRestartGame = true;
            Application.LoadLevel("MainMenu");
        }

        void OnErrorPopup(string error)
        {
            Debug.LogErrorFormat("on error popup , message : {0}, _isRejoin : {1} ", error, _isRejoin);
            LoadingNotificationManager.Instance.CloseNotification();
            // A client timeout matters only during a rejoin, where it ends the rejoin, shows the
            // game-done panel and sets _isTimeout so a late result can still be shown directly.
            // Any other error is shown as a warning.
            if (ErrorCode.ClientTimeout.ToString() == error)
            {
                if (_isRejoin)
                {
                    _isTimeout = true;
                    _isRejoin = false;
                    TimeoutManager.Instance.StopTimer();
                    _rejoinGameIsDonePanel.SetActive(true);
                }                
            }
            else
            {
                WarningNotificationManager.Instance.ShowNotification("on error popup : " + error);
            }
        }

        /// <summary>
        /// The room can no longer be joined: the rejoin ends and the game-done panel waits for
        /// ConfirmGameIsDone.
        /// </summary>
        void OnCantJoinRoom()
        {
            Debug.Log("OnCantJoinRoom");
            _isRejoin = false;
            TimeoutManager.Instance.StopTimer();
            _rejoinGameIsDonePanel.SetActive(true);
        }

        /// <summary>
        /// Stored in static fields, which outlive this scene instance.
        /// </summary>
        void OnLevelUp(int level, int gem)
        {
            Debug.Log("level up to : " + level + ", get bonus gem : " + gem);
            _bonusGemLevelUp = gem;
            _isLevelup = true;
        }

        /// <summary>
        /// Round number from the server; WaitingPlayerReady waits for it during a rejoin, and
        /// InitPlayAreaRejoin treats round 0 as the round that still has the deck's first card on
        /// the table.
        /// </summary>
        void OnCurrentRound(int currentRound)
        {
            Debug.Log("on current round " + currentRound);
            _currentRound = currentRound;
        }

        /// <summary>
        /// Any loaded picture sets the flag InitPlayerView polls; InitPlayerView loads one picture
        /// at a time.
        /// </summary>
        void OnProfileImagePlayerOnRoomLoaded(string FBID)
        {
            Debug.Log("OnProfileImagePlayerOnRoomLoaded");
            _isPlayerProfilePictureLoaded = true;
        }

        /// <summary>
        /// Fills each player's view slot in turn. An empty FBID or "-1" keeps the player's existing
        /// picture; a cached picture is used directly, otherwise one load starts and the coroutine
        /// waits frames for the loaded event. Pictures are also gathered by view slot for the
        /// exchange panel, and slots 1 to 3 get exchange buttons bound to that player's actor
        /// number.
        /// </summary>
        public IEnumerator InitPlayerView()
        {
            Debug.Log("init player view");
            if (_listPlayer != null)
            {
                Debug.Log("my index : " + _mySeatIndex);
                int playerLength = _listPlayer.Length;
                if (playerLength == _playerNumber)
                {
                    Texture2D[] exchangePicture = new Texture2D[playerLength];
                    for (int i = 0; i < playerLength; i++)
                    {
                        ActorProperties player = _listPlayer[i];
                        if (player != null)
                        {
                            int viewIndexPlayer = GetViewIndexBaseDataIndex(player.SeatIndex);
                            if (!string.IsNullOrEmpty(player.FBID) && player.FBID != "-1")
                            {
                                Texture2D profilePicture = FacebookProfilePictureLoader.Instance.GetPicture(player.FBID);
                                if (profilePicture == null)
                                {
                                    Debug.Log("load profil picture " + player.FBID);
                                    _isPlayerProfilePictureLoaded = false;
                                    FacebookProfilePictureLoader.Instance.LoadProfilePicture(player.FBID);
                                    while (!_isPlayerProfilePictureLoaded)
                                    {
                                        yield return null;
                                    }
                                    profilePicture = FacebookProfilePictureLoader.Instance.GetPicture(player.FBID);
                                }
                                else
                                {
                                    Debug.Log("fetch profil picture" + player.FBID);
                                }
                                player.ProfilePicture = profilePicture;
                            }

                            exchangePicture[viewIndexPlayer] = player.ProfilePicture;
                            PlayerView[viewIndexPlayer].UpdateView(player);
                            PlayerTimeView[viewIndexPlayer].DisableTimer();
                            PlayerGlowViewer[viewIndexPlayer].DeactiveGlow();

                            if (viewIndexPlayer != 0)
                            {
                                SetSendExchangeButton(_exchangeViewManager.ExchangeButton[viewIndexPlayer], player.ActorNumber);
                            }
                        }
                        else
                        {
                            Debug.LogError("init player view error, player null");
                        }
                    }
                    _exchangeViewManager.SetPicture(exchangePicture);
                    FacebookProfilePictureLoader.Instance.SavePictureInDictionary();
                }
                else
                {
                    Debug.LogError("init player view error, number player not " + _playerNumber + ", player : " + playerLength);
                }
            }
            else
            {
                Debug.LogError("init player view failed, _listPlayer null");
            }
        }

        /// <summary>
        /// Shows the local hand as a flat row in view slot 0.
        /// </summary>
        public void CreateViewNormalCard()
        {
            Debug.Log("CreateViewNormalCard");
            if (_myCard != null)
            {
                PlayerCardsViewer cardViewer = (PlayerCardsViewer) PlayerCardView[0];
                if (cardViewer != null)
                {
                    if (GVManager != null)
                    {
                        GVManager.CreateViewNormalCard(cardViewer, _myCard);
                    }
                    else
                    {
                        Debug.LogError("CreateViewNormalCard failed, GVManager null");
                    }
                }
                else
                {
                    Debug.LogError("create view normal card failed, cardViewer null");
                }
            }
            else
            {
                Debug.LogError("CreateViewNormalCard failed, _myCard null");
            }
        }

        /// <summary>
        /// Shows the local hand grouped by type with typeNotGroup expanded. This method is passed
        /// as the callback for tapping a group, so a tap rebuilds the view with that group
        /// expanded. Play type -1 means any card is allowed.
        /// </summary>
        public void CreateViewGroupingCard(int typeNotGroup)
        {
            Debug.LogFormat("CreateViewGroupingCard, typeNotGroup : {0}",typeNotGroup);
            if (GVManager != null)
            {
                PlayerCardsViewer cardView = (PlayerCardsViewer)PlayerCardView[0];
                int currentPlayType;
                if (IsPlayAreaEmpty)
                {
                    currentPlayType = -1;
                }
                else
                {
                    currentPlayType = (int)CurrentPlayType;
                }
                GVManager.CreateViewGroupingCard(cardView, _myCard, typeNotGroup);
                GVManager.AttachActionToGroupingCard(_myCard, cardView, currentPlayType, typeNotGroup,
                    PutCard, CreateViewGroupingCard, IsPutCard);
            }
            else
            {
                Debug.Log("CreateViewGroupingCard failed");
            }
        }

        /// <summary>
        /// Picks the flat or grouped view by hand size. For a grouped view the requested type is
        /// kept only if the hand holds it; otherwise FindNextGroupingIndex picks another, and if
        /// that returns -1 the first card's type is used. Example: asking for type 2 with no type-2
        /// card in hand moves to the next group.
        /// </summary>
        public void CreateOwnerCardView(CardType notGroupType)
        {
            if (_myCard != null)
            {
                if (_myCard.Count <= MaxCardOnOwnerHand)
                {
                    CreateViewNormalCard();
                }
                else
                {
                    if (GVManager != null)
                    {
                        SFXManager.Instance.PlaySound(SFX.OpenCompile);
                        GVManager.LastNotGroupingIndex = (int) notGroupType;
                        if (CountCardType((CardType) GVManager.LastNotGroupingIndex) == 0)
                        {
                            GVManager.LastNotGroupingIndex =
                                GVManager.FindNextGroupingIndex((PlayerCardsViewer) PlayerCardView[0],
                                    GVManager.LastNotGroupingIndex);
                            if (GVManager.LastNotGroupingIndex == -1)
                            {
                                GVManager.LastNotGroupingIndex = (int) _myCard[0].Type;

                            }
                        }

                        CreateViewGroupingCard(GVManager.LastNotGroupingIndex);
                    }
                    else
                    {
                        Debug.LogError("CreateOwnerCardView failed, GVManager null");
                    }
                }
            }
            else
            {
                Debug.LogError("CreateOwnerCardView failed, _myCard null");
            }
        }

        /// <summary>
        /// Lifts one card to y 20 to mark it; in grouped view the hand index is first mapped to its
        /// slot with GetIndexView.
        /// </summary>
        [System.Obsolete]
        public void MoveSelectedCardPositionUp(int indexCard)
        {
            float defaultYPosition = 20;
            PlayerCardsViewer cardView = (PlayerCardsViewer)PlayerCardView[0];
            int indexView;
            if (cardView.IsGrouping)
            {
                indexView = GetIndexView(indexCard);
            }
            else
            {
                indexView = indexCard;
            }
            GameObject cObject = cardView.Cards[indexView];
            RectTransform cArea = cObject.GetComponent<RectTransform>();
            Vector2 newPos = new Vector2(cArea.anchoredPosition.x, defaultYPosition);
            cArea.anchoredPosition = newPos;
        }

        /// <summary>
        /// Puts a card back at y 0, mapping the hand index the same way.
        /// </summary>
        [System.Obsolete]
        public void SetSelectedCardPositionDown(int indexCard)
        {
            PlayerCardsViewer cardView = (PlayerCardsViewer) PlayerCardView[0];
            int indexView;
            if (cardView.IsGrouping)
            {
                indexView = GetIndexView(indexCard);
            }
            else
            {
                indexView = indexCard;
            }
            GameObject cObject = cardView.Cards[indexView];
            RectTransform cArea = cObject.GetComponent<RectTransform>();
            Vector2 newPos = new Vector2(cArea.anchoredPosition.x, 0);
            cArea.anchoredPosition = newPos;
        }

        /// <summary>
        /// Lights the current turn's view slot; a slot beyond the array is logged instead of
        /// thrown.
        /// </summary>
        public void ActiveGlowCurrentPlayer()
        {
            if (PlayerGlowViewer != null)
            {
                try
                {
                    PlayerGlowViewer currentPlayerGlowView = PlayerGlowViewer[CurrentTurnView];
                    if (currentPlayerGlowView != null)
                    {
                        currentPlayerGlowView.ActiveGlow();
                    }
                    else
                    {
                        Debug.LogError("active glow current player failed, currentPlayerGlowView null");
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    Debug.LogError("array out index : " + CurrentTurnView);
                }                
            }
            else
            {
                Debug.LogError("active glow current player failed, PlayerGlowViewer null");
            }
        }

        /// <summary>
        /// Passes remaining and total seconds to the current slot's timer view.
        /// </summary>
        public void UpdateCurrentTimer(float current, float duration)
        {
            if (PlayerTimeView != null)
            {
                try
                {
                    TimeViewer t = PlayerTimeView[CurrentTurnView];
                    if (t != null)
                    {
                        t.UpdateView(current, duration);
                    }
                    else
                    {
                        Debug.LogError("UpdateCurrentTimer failed, t null");
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    Debug.LogError("array out index : " + CurrentTurnView);
                }                
            }
            else
            {
                Debug.LogError("UpdateCurrentTimer failed, PlayerTimeView null");
            }
        }

        /// <summary>
        /// Ends the current slot's turn visuals: stops the low-time alert, removes the glow and
        /// hides the timer.
        /// </summary>
        public void DisableViewCurrentPlayer()
        {
            if (PlayerGlowViewer != null && PlayerTimeView != null)
            {
                try
                {
                    _alertManager.StopAlert();
                    PlayerGlowViewer g = PlayerGlowViewer[CurrentTurnView];
                    if (g != null)
                    {
                        g.DeactiveGlow();
                    }
                    else
                    {
                        Debug.LogError("g null");
                    }
                    TimeViewer t = PlayerTimeView[CurrentTurnView];
                    if (t != null)
                    {
                        t.DisableTimer();
                    }
                    else
                    {
                        Debug.LogError("t null");
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    Debug.LogError("array out index : " + CurrentTurnView);
                }                
            }
            else
            {
                Debug.LogError("DisableViewCurrentPlayer failed, PlayerGlowViewer or PlayerTimeView null");
            }
        }

        /// <summary>
        /// Adds amountCard backs to an enemy slot, calling AddCardToCurrentEnemy with the running
        /// count 1, 2, up to amountCard; the deal and the rejoin rebuild call it.
        /// </summary>
        public void AddCardToEnemyViewWithoutAnimation(int seatIndex, int amountCard)
        {
            int viewIndexPlayer = GetViewIndexBaseDataIndex(seatIndex);
            EnemyCardsViewer cardViewer = (EnemyCardsViewer) PlayerCardView[viewIndexPlayer];
            if (cardViewer != null)
            {
                int cardCount = 0;
                for (int i = 0; i < amountCard; i++)
                {
                    cardCount++;
                    GVManager.AddCardToCurrentEnemy(cardViewer, cardCount);
                }
            }
            else
            {
                Debug.Log("AddCardToEnemyViewWithoutAnimation failed, card viewer null");
            }
        }

        /// <summary>
        /// cardCount is the enemy's new count, after the put.
        /// </summary>
        public void RemovePutCardFromEnemyView(int viewIndexPlayer, int cardCount)
        {
            EnemyCardsViewer cardViewer = (EnemyCardsViewer)PlayerCardView[viewIndexPlayer];
            GVManager.RemoveCardFromCurrentEnemy(cardViewer, cardCount);
        }


        /// <summary>
        /// Writes each seat's count into the exchange panel at that seat's view slot; the array
        /// needs one entry per seat.
        /// </summary>
        public void SetCardAmountExchangePanel(int[] cardOnHands)
        {
            if (cardOnHands != null)
            {
                if (cardOnHands.Length == _playerNumber)
                {
                    if (_listPlayer != null)
                    {
                        for (int i = 0; i < _playerNumber; i++)
                        {
                            int seatIndex = _listPlayer[i].SeatIndex;
                            int tempHasCard = cardOnHands[seatIndex];
                            int viewSeatIndex = GetViewIndexBaseDataIndex(seatIndex);
                            if (_exchangeViewManager != null)
                            {
                                _exchangeViewManager.SetValueCardAmountExchangePanel(viewSeatIndex, tempHasCard);
                            }
                            else
                            {
                                Debug.LogError("set card amount exchange panel failed, _exchangeViewManager null");
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("set card amount exchange panel failed, _listPlayer null");
                    }
                }
                else
                {
                    Debug.LogError("cardonhands length not same with player number, SetCardAmountExchangePanel failed ");
                }
            }
            else
            {
                Debug.LogError("card on hands null, SetCardAmountExchangePanel failed ");
            }
        }

        /// <summary>
        /// Redraws the local hand after it shrank. In grouped view, if the expanded type has run
        /// out, the next group is expanded instead; the compile sound plays only when switching
        /// from flat to grouped.
        /// </summary>
        public void PlayerPutCard()
        {
            if (_myCard.Count <= MaxCardOnOwnerHand)
            {
                CreateViewNormalCard();
            }
            else
            {
                PlayerCardsViewer cardView = (PlayerCardsViewer)PlayerCardView[0];
                if (!cardView.IsGrouping)
                {
                    SFXManager.Instance.PlaySound(SFX.OpenCompile);
                }
                
                if (CountCardType((CardType)GVManager.LastNotGroupingIndex) == 0)
                {
                    GVManager.LastNotGroupingIndex =
                        GVManager.FindNextGroupingIndex(cardView, GVManager.LastNotGroupingIndex);

                }
                CreateViewGroupingCard(GVManager.LastNotGroupingIndex);                
            }
            SFXManager.Instance.PlaySound(SFX.Swipe);
        }

        private void DisableView()
        {
            DrawButton.SetActive(false);
            for (int i = 0; i < _playerNumber; i++)
            {
                CardsViewer t = PlayerCardView[i];
                if (t is EnemyCardsViewer)
                {
                    EnemyCardsViewer ct = (EnemyCardsViewer)t;
                    ct.SetText(false);
                }
            }
        }

        /// <summary>
        /// Redraws the open cards after a rejoin. Later rounds lay every card out from the computed
        /// starting seat around the table; the first round puts the deck's card in
        /// FirstPlayAreaViewer and lays out the rest. Both count the AddRound cards on the table
        /// and subtract one per full lap already played to rebuild _additionalRound.
        /// </summary>
        private void InitPlayAreaRejoin(Card[] playArea, int currentTurn, int round)
        {
            Debug.Log("InitPlayAreaRejoin " + currentTurn);
            if (playArea != null)
            {
                int playAreaLength = playArea.Length;
                // An empty list only clears the flag; nothing is drawn and the play type is left
                // as it was.
                IsPlayAreaEmpty = playAreaLength == 0;
                Debug.Log("play area length inited = " + playAreaLength);
                if (playAreaLength != 0)
                {
                    Debug.Log("Current play Type : " + playArea[0].Type.ToString());
                    CurrentPlayType = playArea[0].Type;
                    Debug.Log("start init play area, length : " + playAreaLength);
                    Debug.Log("number round : " + round);
                    if (round > 0)
                    {
                        // Rejoin seat of the first open card, working back from the current turn.
                        // Example with 4 players: currentTurn 2, 6 open cards gives (2 - 6 % 4 +
                        // 1 + 4) % 4 = 1. Adding _playerNumber keeps the left operand positive
                        // when currentTurn is smaller than the remainder.
                        int startSeatIndex = (currentTurn - playAreaLength % _playerNumber + 1 + _playerNumber)%_playerNumber;
                        int startIndexView = GetViewIndexBaseDataIndex(startSeatIndex);
                        // Turns already taken in this lap, for CheckAddRound. Example: 6 open
                        // cards gives (6 + 1) % 4 = 3.
                        _numberPlayerHasTurn = (playAreaLength + 1)%_playerNumber;
                        string playAreaCardLog = "set player area rejoin : ";
                        for (int i = 0; i < playAreaLength; i++)
                        {
                            Card c = playArea[i];
                            GameObject cObject = Factory.InstansiateCard(CardFactoryType.Other, c);
                            PlayAreaViewer[startIndexView].SetPlayerArea(cObject);
                            playAreaCardLog += "(set, card : " + c.ToString() + ", with index view " + startIndexView + "),";
                            startIndexView++;
                            startIndexView %= _playerNumber;
                            if (c.Type == CardType.AddRound)
                            {
                                _additionalRound++;
                            }
                        }
                        Debug.Log(playAreaCardLog);
                        // Example: 9 open cards holding 2 AddRound boosters gives 2 - 9 / 4 = 0
                        // rounds still owed.
                        _additionalRound = _additionalRound - (playAreaLength / _playerNumber);
                        Debug.Log("rejoin additional round " + _additionalRound);
                    }
                    else
                    {
                        Card c = playArea[0];
                        GameObject cObject = Factory.InstansiateCard(CardFactoryType.Other, c);
                        FirstPlayAreaViewer.SetPlayerArea(cObject);

                        // Same walk-back as the later-round case, but the deck card is left out of
                        // the count. Example: currentTurn 3 with 3 open cards gives (3 - 2 % 4 + 1
                        // + 4) % 4 = 2.
                        int startSeatIndex = (currentTurn - (playAreaLength - 1) % _playerNumber + 1 + _playerNumber)%_playerNumber;
                        int startIndexView = GetViewIndexBaseDataIndex(startSeatIndex);
                        // playAreaLength already includes the deck card, so this equals (played +
                        // 1) % 4 as in the later-round case. Example: 3 cards, 2 of them played,
                        // gives 3.
                        _numberPlayerHasTurn = (playAreaLength)%_playerNumber;
                        string playAreaCardLog = "set player area rejoin : ";
                        for (int i = 1; i < playAreaLength; i++)
                        {
                            c = playArea[i];
                            cObject = Factory.InstansiateCard(CardFactoryType.Other, c);
                            PlayAreaViewer[startIndexView].SetPlayerArea(cObject);
                            playAreaCardLog += "(set, card : " + c.ToString() + ", with index view " + startIndexView + "),";
                            startIndexView++;
                            startIndexView %= _playerNumber;
                            if (c.Type == CardType.AddRound)
                            {
                                _additionalRound++;
                            }
                        }
                        Debug.Log(playAreaCardLog);
                        _additionalRound = _additionalRound - ((playAreaLength - 1) / _playerNumber);
                        Debug.Log("rejoin additional round " + _additionalRound);
                    }
                }
            }
            else
            {
                Debug.LogError("init play area null, rejoin fail");
            }
        }

        /// <summary>
        /// Draws every hand after a rejoin: the local one through CreateOwnerCardView with its
        /// first card's type expanded, and each enemy's backs from CardOnHands.
        /// </summary>
        private void InitCardView()
        {
            Debug.Log("init card view");
            if (_listPlayer != null)
            {
                for (int i = 0; i < _playerNumber; i++)
                {
                    ActorProperties player = _listPlayer[i];
                    if (_mySeatIndex == player.SeatIndex)
                    {
                        CreateOwnerCardView(_myCard[0].Type);
                    }
                    else
                    {
                        AddCardToEnemyViewWithoutAnimation(player.SeatIndex, CardOnHands[player.SeatIndex]);
                    }
                }
            }
            else
            {
                Debug.LogError("init card view failed, _listPlayer null");
            }             
            LoadingNotificationManager.Instance.CloseNotification();
        }

        /// <summary>
        /// Places a card object in the given view slot's area and plays the card-down sound.
        /// </summary>
        private void SetPlayArea(int viewIndex, GameObject cardObject)
        {
            PlayAreaViewer[viewIndex].SetPlayerArea(cardObject);
            SFXManager.Instance.PlaySound(SFX.CardDown);
        }

        /// <summary>
        /// Counts CurrentTime down by frame time until it reaches zero or the turn is marked done.
        /// The alert starts on the first frame under 5 seconds; the timeout sound plays only if
        /// time ran out and no card was put. Example: a 20 s turn alerts after about 15 s.
        /// </summary>
        public IEnumerator StartTimer()
        {
            CurrentTime = _playerTurnDuration;
            bool isMarkPlay = false;
            while (CurrentTime > 0 && !IsWaitProcessDone)
            {
                yield return null;
                UpdateCurrentTimer(CurrentTime, _playerTurnDuration);
                CurrentTime -= Time.deltaTime;
                if (CurrentTime < 5 && !isMarkPlay)
                {
                    isMarkPlay = true;
                    _alertManager.PlayAlert();
                }
            }
            _alertManager.StopAlert();
            if (CurrentTime <= 0 && !_hasPlayerPutCard)
            {
                SFXManager.Instance.PlaySound(SFX.TimeOut);
            }
            UpdateCurrentTimer(0, _playerTurnDuration);
            // Runs for any player's timer, so the local hand's tap actions are also removed or
            // rebuilt here.
            DisablePlayer();
            _timer = null;

        }


        /// <summary>
        /// Deal animation for a fresh game: starting from the local seat (view slot 0) it shows the
        /// local hand, then each next seat's backs in seat order, with pauses adding up to about
        /// 2.1 seconds, and finally lays the first open card. Example: local seat 2 deals to seats
        /// 3, 0 and then 1.
        /// </summary>
        IEnumerator OpenFirstCard(Card c)
        {
            Debug.Log("open first card");
            if (c != null)
            {
                if (_listPlayer.Length == _playerNumber)
                {
                    // The opened card leaves the deck.
                    _amountDeck--;
                    int startSeatIndex = 0;
                    for (int i = 0; i < _playerNumber; i++)
                    {
                        if (GetViewIndexBaseDataIndex(_listPlayer[i].SeatIndex) == 0)
                        {
                            startSeatIndex = _listPlayer[i].SeatIndex;
                            break;
                        }
                    }
                    _firstDrawCardAnimation.SetActive(true);
                    SFXManager.Instance.PlaySoundLoop(SFX.SplitCard);
                    yield return new WaitForSeconds(0.61f);
                    CreateViewNormalCard();
                    yield return new WaitForSeconds(0.4f);

                    startSeatIndex++;
                    startSeatIndex %= _playerNumber;

                    AddCardToEnemyViewWithoutAnimation(startSeatIndex, CardOnHands[startSeatIndex]);
                    yield return new WaitForSeconds(0.4f);

                    startSeatIndex++;
                    startSeatIndex %= _playerNumber;
                    AddCardToEnemyViewWithoutAnimation(startSeatIndex, CardOnHands[startSeatIndex]);
                    yield return new WaitForSeconds(0.3f);

                    startSeatIndex++;
                    startSeatIndex %= _playerNumber;
                    AddCardToEnemyViewWithoutAnimation(startSeatIndex, CardOnHands[startSeatIndex]);
                    SFXManager.Instance.StopSoundLoop(SFX.SplitCard);

                    yield return new WaitForSeconds(0.38f);
                    GameObject cObject = Factory.InstansiateCard(CardFactoryType.Other, c);
                    FirstPlayAreaViewer.SetPlayerArea(cObject);
                    SFXManager.Instance.PlaySound(SFX.CardDown);
                    _firstDrawCardAnimation.SetActive(false);
                }
                else
                {
                    Debug.LogError("player number " + _listPlayer.Length + ", expected : " + _playerNumber);
                }
            }
            else
            {
                Debug.LogError("generate first open card animation failed, Card null");
            }
            yield return null;
        }

        /// <summary>
        /// Runs after the local player opens an empty table with a booster. It waits for the
        /// server's OnJokerChooseType, shows the panel and waits for ChooseType or the turn's end.
        /// A choice is sent as a card with number A and the chosen type, and the booster is shown
        /// with that type.
        /// </summary>
        public IEnumerator SelectPlayType()
        {
            Debug.Log("Select Type");
            while (!_IsReadySelectType)
            {
                yield return null;
            }
            Debug.Log("Go Select Type");
            _selecTypeImage.sprite = BoosterCardSprite[(int)_putCard.Type - 4];
            SelectTypePanel.SetActive(true);
            while (!IsWaitProcessDone && _selectedChangeType == -1)
            {
                yield return null;
            }
            if (_selectedChangeType != -1)
            {
                Debug.Log("Send Type " + ((CangkulanServer.Game.Card.CardType)(byte)_selectedChangeType).ToString());
                _putCard.BoosterType = (CardType)_selectedChangeType;
                _putCardObject = Factory.InstansiateCard(CardFactoryType.OpenBooster, _putCard);
                SetPlayArea(CurrentTurnView, _putCardObject);
                _networkControllerClient.SendCard(new CangkulanServer.Game.Card(CangkulanServer.Game.Card.CardNumber.A, (CangkulanServer.Game.Card.CardType)(byte)_selectedChangeType));
                _hasPlayerPutCard = true;
            }
            if (!IsWaitProcessDone)
            {
                IsWaitProcessDone = true;
            }

            SelectTypePanel.SetActive(false);
            Debug.Log("select type done");
        }

        /// <summary>
        /// Only the player whose turn it is gets the chooser, once per turn; it waits for a button
        /// tap or the turn's end and sends the chosen actor number. The panel is then opened with
        /// true on every client.
        /// </summary>
        public IEnumerator SelectExchange()
        {
            Debug.Log("SelectExchange");
            if (_exchangeViewManager != null)
            {
                if (_mySeatIndex == CurrentTurn && !_isOnExchangeAlreadyCalled)
                {
                    _isOnExchangeAlreadyCalled = true;
                    SetCardAmountExchangePanel(CardOnHands);
                    _exchangeViewManager.OpenExchangePanel(false);
                    while (!IsWaitProcessDone && _selectedExchange == -1)
                        yield return null;
                    if (_selectedExchange != -1)
                    {
                        _networkControllerClient.SendExchangeCard(_selectedExchange);
                        Debug.Log("Send exchange to actor " + _selectedExchange);
                    }
                }
                _exchangeViewManager.OpenExchangePanel(true);
            }
            else
            {
                Debug.Log("SelectExchange failed, _exchangeViewManager null");
            }
        }

        /// <summary>
        /// Plays one draw animation per card an enemy drew from the deck, lowering the deck count
        /// and adding a back each time. Example: 3 in hand and a new count of 6 plays three
        /// animations, then CardOnHands becomes 6.
        /// </summary>
        public IEnumerator CangkulEnemeyView(int seatIndexEnemy, int amountEnemyCangkulCard)
        {
            
            int viewIndexPlayer = GetViewIndexBaseDataIndex(seatIndexEnemy);
            int initialCard = CardOnHands[seatIndexEnemy];

            int difference = amountEnemyCangkulCard - initialCard;

            EnemyCardsViewer cardViewer = (EnemyCardsViewer)PlayerCardView[viewIndexPlayer];
            int cardCount = initialCard;
            Animator anim = CardAnim[viewIndexPlayer];

            Debug.Log("cangkul " + difference);
            for (int i = 0; i < difference; i++)
            {
                cardCount++;
                SFXManager.Instance.PlaySound(SFX.DrawCard);
                yield return StartCoroutine(_animationManager.WaitTriggerAnimationDone(anim,"Cangkul","Idle"));
                _amountDeck--;
                DeckView.UpdateView(_amountDeck);
                GVManager.AddCardToCurrentEnemy(cardViewer, cardCount);
            }

            SetCardOnHands(seatIndexEnemy, amountEnemyCangkulCard);
            Debug.Log("cangkul enemy done");
        }

        /// <summary>
        /// Animates the newest open card, then, unless the current player has emptied their hand,
        /// runs its booster effect. Balance and Exchange only set flags here; the card count
        /// messages that follow are then routed to Balance or Exchange.
        /// </summary>
        IEnumerator CheckPutOpenCard(List<Card> playArea)
        {
            Debug.Log("check put card");

            if (playArea != null)
            {
                _putCard = playArea[playArea.Count - 1];
                yield return StartCoroutine(PutCardAnimation(CurrentTurnView, _putCard, _sendCard, _putCardObject));
                if (!IsGameDone() && _putCard.IsBooster)
                {
                    if (_putCard.Type == CardType.Wild)
                    {
                        Debug.Log("put card wild card");
                        yield return StartCoroutine(ShowBoosterEffect(Booster.Wild));
                        yield return StartCoroutine(WildCard());
                    }
                    else if (_putCard.Type == CardType.AddRound)
                    {
                        Debug.Log("put card add round");
                        _additionalRound++;

                        yield return StartCoroutine(ShowBoosterEffect(Booster.AddRound));

                    }
                    else if (_putCard.Type == CardType.Balance)
                    {
                        Debug.Log("put card balance");
                        _isBalancedEffect = true;
                        yield return StartCoroutine(ShowBoosterEffect(Booster.Balance));
                    }
                    else if (_putCard.Type == CardType.Exchange)
                    {
                        Debug.Log("put card exchange");
                        _isExchangeEffect = true;
                        yield return StartCoroutine(ShowBoosterEffect(Booster.Exchange));
                    }
                    _putCard = null;
                }
            }
            else
            {
                Debug.LogError("CheckPutOpenCard failed, playarena null");
            }
        }

        /// <summary>
        /// Reads the local hand update by size: not larger means a put, skipped if already shown
        /// locally; larger means a deck draw, animated now, or a pickup of the open cards, saved
        /// for the round-win banner. Under Balance the hand is replaced and the seat marked; under
        /// Exchange the seat is recorded and the swap plays once two seats are in.
        /// </summary>
        IEnumerator DoOnCardUpdated(CangkulanServer.Game.Card[] myCard, NetworkController.RecieveCardFrom from)
        {
            int cardLength = myCard.Length;
            if (!_isBalancedEffect && !_isExchangeEffect)
            {
                if (CardOnHands[_mySeatIndex] >= cardLength)
                {
                    if (!_hasPlayerPutCard)
                    {
                        CreateMyCard(myCard, true);
                        SetCardOnHands(_mySeatIndex, cardLength);
                        if (cardLength == 1)
                        {
                            LastCardAnim[0].SetBool("ShowEffect", true);
                            SFXManager.Instance.PlaySound(SFX.LastCard);
                        }
                    }
                    else
                    {
                        Debug.Log("skip on card update, player already put card");
                    }
                }
                else if (CardOnHands[_mySeatIndex] < cardLength)
                {
                    LastCardAnim[0].SetBool("ShowEffect", false);
                    if (from == NetworkController.RecieveCardFrom.Deck)
                    {
                        Debug.Log("on card update take from deck");
                        _amountCardAfterCangkul = cardLength;
                        yield return StartCoroutine(DrawCardAnimation(myCard));
                    }
                    else if (from == NetworkController.RecieveCardFrom.OpenCard)
                    {
                        Debug.Log("on card update take from open card");
                        _amoutnCardBeforeTakeFromPlayArea = cardLength;
                        _isTakeCardFromPlayArea = true;
                        _takeFromPlayAreaCard = myCard;
                    }
                    else
                    {
                        Debug.LogError("error card update take from player");
                    }
                }

            }
            else if (_isBalancedEffect)
            {
                CreateMyCard(myCard, true);
                SetCardOnHands(_mySeatIndex, cardLength);
                _updateNewCardBalanceListener[_mySeatIndex] = true;
                // Balance animates only after all four seats have reported.
                if (IsAllBalanceInformationCame())
                {
                    yield return StartCoroutine(Balance());
                }
            }
            else if (_isExchangeEffect)
            {
                CreateMyCard(myCard, true);
                SetCardOnHands(_mySeatIndex, cardLength);
                _seatIndexPlayerExchange[_cardUpdateMessageExchangeCounter] = _mySeatIndex;
                _cardUpdateMessageExchangeCounter++;
                Debug.Log("message exchange effet card update " + _cardUpdateMessageExchangeCounter);
                if (_cardUpdateMessageExchangeCounter >= 2)
                {
                    yield return StartCoroutine(Exchange());
                }
            }
            else
            {
                Debug.Log("on other card update meaningless message");
            }
        }

        /// <summary>
        /// Same reading for another player by count difference: positive means a deck draw
        /// (animated) or a pickup (saved); exactly -1 means a put; any larger drop is only logged.
        /// </summary>
        IEnumerator DoOnOtherCardUpdated(int seatIndex, int cardAmount, NetworkController.RecieveCardFrom from)
        {
            if (!_isBalancedEffect && !_isExchangeEffect)
            {
                int viewIndexPlayer = GetViewIndexBaseDataIndex(seatIndex);
                int difference = cardAmount - CardOnHands[seatIndex];
                Debug.Log("card number : " + cardAmount + ", cardonhands before : " + CardOnHands[seatIndex]);
                if (difference > 0)
                {
                    LastCardAnim[viewIndexPlayer].SetBool("ShowEffect", false);
                    if (from == NetworkController.RecieveCardFrom.Deck)
                    {
                        Debug.Log("on other card update take from deck");
                        yield return StartCoroutine(CangkulEnemeyView(seatIndex, cardAmount));
                    }
                    else if (from == NetworkController.RecieveCardFrom.OpenCard)
                    {
                        Debug.Log("on card update take from open card");
                        _isTakeCardFromPlayArea = true;
                        _seatIndexTakeCardFromPlayAreaEnemy = seatIndex;
                        _takeCardFromPlayAreaEnemyAmount = cardAmount;
                    }
                    else
                    {
                        Debug.LogError("error other update card take from player");
                    }
                }
                else if (difference < 0)
                {
                    difference = Mathf.Abs(difference);
                    if (difference == 1)
                    {
                        Debug.Log("put card enemy");
                        SetCardOnHands(seatIndex, cardAmount);
                        RemovePutCardFromEnemyView(viewIndexPlayer, cardAmount);
                        if (cardAmount == 1)
                        {
                            LastCardAnim[viewIndexPlayer].SetBool("ShowEffect", true);
                            SFXManager.Instance.PlaySound(SFX.LastCard);
                        }
                        
                    }
                    else
                    {
                        Debug.LogError("this is not putcard enemy");
                    }
                }
            }
            else if (_isBalancedEffect)
            {
                Debug.Log("set update listener balance " + seatIndex);
                SetCardOnHands(seatIndex, cardAmount);
                _updateNewCardBalanceListener[seatIndex] = true;
                if (IsAllBalanceInformationCame())
                {
                    yield return StartCoroutine(Balance());
                }
            }
            else if (_isExchangeEffect)
            {
                SetCardOnHands(seatIndex, cardAmount);
                _seatIndexPlayerExchange[_cardUpdateMessageExchangeCounter] = seatIndex;
                _cardUpdateMessageExchangeCounter++;
                Debug.Log("message exchange effet card update " + _cardUpdateMessageExchangeCounter);
                if (_cardUpdateMessageExchangeCounter >= 2)
                {
                    yield return StartCoroutine(Exchange());
                }
            }
            else
            {
                Debug.Log("on other card update meaningless message");
            }
            yield return null;
        }

        /// <summary>
        /// Handles a new open card list. First round: takes the play type from the first card and
        /// plays the deal. Empty list: the table was cleared. A lone booster with an effect: the
        /// first such message only sets _isSelectType, the next applies its type and animates the
        /// put. Otherwise a change in count marks a new card.
        /// </summary>
        IEnumerator DoOnOpenCardUpdate(CangkulanServer.Game.Card[] playArea)
        {
            if (_isFirstRound)
            {
                Debug.Log("open first card");
                IsPlayAreaEmpty = false;
                SetCurrentPlayType(playArea);
                DeckView.UpdateView(_amountDeck);
                _playArea = ConvertCardFromServerToClientModel(playArea, CurrentPlayType);
                if (_playArea != null)
                {                                 
                    
                    Card c = _playArea[0];
                    yield return StartCoroutine(OpenFirstCard(c));
                }
                else
                {
                    Debug.LogError("init first open card failed, _playarea null");
                }
            }
            else if (playArea.Length == 0)
            {
                IsPlayAreaEmpty = true;
                _playArea = ConvertCardFromServerToClientModel(playArea, CurrentPlayType);
            }
            else if (playArea.Length == 1 && playArea[0].Effect != CangkulanServer.Game.Card.CardEffect.None)
            {
                IsPlayAreaEmpty = false;
                if (!_isSelectType)
                {
                    _isSelectType = true;
                }
                else
                {
                    Debug.Log("Booster Current play Type : " + playArea[0].Type.ToString());
                    SelectTypePanel.SetActive(false);
                    CurrentPlayType = (CardType)playArea[0].Type;
                    _playArea = ConvertCardFromServerToClientModel(playArea, CurrentPlayType);
                    if (playArea != null)
                    {
                        yield return StartCoroutine(CheckPutOpenCard(_playArea));
                    }
                    else
                    {
                        Debug.LogError("fail add CheckPutOpenCard, _playArea null");
                    }
                }
            }
            else 
            {
                
                IsPlayAreaEmpty = false;
                // A single card starts a new round, so it sets the play type.
                if (playArea.Length == 1)
                {
                    SetCurrentPlayType(playArea);
                }
                List<Card> tempCard = ConvertCardFromServerToClientModel(playArea, CurrentPlayType);
                if (tempCard != null)
                {
                    if (tempCard.Count != _playArea.Count)
                    {
                        _playArea = tempCard;
                        Debug.Log("put card : " + playArea[playArea.Length - 1].Type.ToString());
                        
                        yield return StartCoroutine(CheckPutOpenCard(_playArea));
                    }
                    else
                    {
                        Debug.LogError("open card length same. last card old : " + tempCard[tempCard.Count - 1].ToString() +
                                       ", last new card : " + _playArea[_playArea.Count - 1].ToString());
                    }
                }
                else
                {
                    Debug.LogError("compare temp card and last play area card failed, temp card null");
                }
            }
            yield return null;
        }

        /// <summary>
        /// The first call of a fresh game also shows the first-turn banner for a second before the
        /// turn is handled.
        /// </summary>
        public IEnumerator PlayerTurn(int seatIndex, bool status)
        {
            PlayerCardsViewer cardViewer = (PlayerCardsViewer) PlayerCardView[0];
            CurrentTurnView = GetViewIndexBaseDataIndex(seatIndex);
            CurrentTurn = seatIndex;
            Debug.Log("execute turn changed, index : " + seatIndex + ", Current turn view : " + CurrentTurnView + ", status : " + status);
            if (_isFirstRound)
            {
                _isFirstRound = false;
                _hasClearPlayArea = false;
                FirstTurnAnim.transform.SetParent(PlayersTransform[CurrentTurnView], false);
                RectTransform rect = FirstTurnAnim.GetComponent<RectTransform>();
                rect.anchoredPosition = InGameViewConfigurator.FirstTurnNotificationPos;
                FirstTurnAnim.SetBool("ShowEffect", true);
                SFXManager.Instance.PlaySound(SFX.RoundWinner);
                yield return new WaitForSeconds(1f);
            }
            if (_mySeatIndex == seatIndex)
            {
                // Local turn start: clear every per-turn flag and selection, start a timer if none
                // is running, offer the draw button only when nothing is playable and the deck is
                // not empty, and attach card actions.
                if (status)
                {
                    DrawButton.SetActive(false);

                    IsDrawCard = false;
                    IsPutCard = false;
                    _isBalancedEffect = false;
                    _isExchangeEffect = false;
                    _isSelectType = false;
                    _isOnExchangeAlreadyCalled = false;
                    _hasPlayerPutCard = false;
                    _IsReadySelectType = false;
                    SelectTypePanel.SetActive(false);
                    _exchangeViewManager.CloseExchangePanel();
                    _selectedExchange = -1;
                    _selectedChangeType = -1;
                    _cardUpdateMessageExchangeCounter = 0;
                    DrawButton.SetActive(false);
                    ResetBalanceListener();
                    if (IsWaitProcessDone)
                    {
                        FirstTurnAnim.SetBool("ShowEffect", false);
                        _jokerCardObject = null;
                        IsWaitProcessDone = false;
                        if (_timer != null)
                        {
                            StopCoroutine(_timer);
                        }
                        _timer = StartTimer();
                        StartCoroutine(_timer);
                        ActiveGlowCurrentPlayer();
                    }

                    bool canCurrentPlayerPutCard = CanCurrentPlayerPutCard();
                    if (!canCurrentPlayerPutCard && _amountDeck > 0)
                    {
                        DrawButton.SetActive(true);
                    }
                    if (cardViewer.IsGrouping)
                    {
                        // In grouped view the play type's group is expanded when it can be played;
                        // otherwise the last expanded group stays.
                        if (IsPlayAreaEmpty || !canCurrentPlayerPutCard)
                        {
                            CreateViewGroupingCard(GVManager.LastNotGroupingIndex);
                        }
                        else
                        {
                            CreateViewGroupingCard((int)CurrentPlayType);
                        }
                    }
                    else
                    {
                        Debug.Log("attach action card");
                        AttachActionToCard();
                    }
                }
                else
                {
                    // Local turn end: stop input, drop owed rounds after a pickup, and count the
                    // turn toward the lap.
                    DisablePlayer();

                    if (_isTakeCardFromPlayArea)
                    {
                        _additionalRound = 0;
                    }
                    yield return StartCoroutine(CheckAddRound());
                }
            }
            else
            {
                // Another player's turn start: the same flag reset and timer start, without
                // touching the local hand.
                if (status)
                {
                    _isBalancedEffect = false;
                    _isExchangeEffect = false;
                    _isSelectType = false;
                    _isOnExchangeAlreadyCalled = false;
                    _hasPlayerPutCard = false;
                    _IsReadySelectType = false;
                    _cardUpdateMessageExchangeCounter = 0;

                    DrawButton.SetActive(false);
                    ResetBalanceListener();

                    if (IsWaitProcessDone)
                    {
                        FirstTurnAnim.SetBool("ShowEffect", false);
                        _jokerCardObject = null;
                        IsWaitProcessDone = false;
                        if (_timer != null)
                        {
                            StopCoroutine(_timer);
                        }
                        _timer = StartTimer();
                        StartCoroutine(_timer);
                        ActiveGlowCurrentPlayer();
                    }
                }
                else
                {
                    // Marks the turn done so that player's StartTimer loop stops.
                    IsWaitProcessDone = true;
                    if (_isTakeCardFromPlayArea)
                    {
                        _additionalRound = 0;
                    }
                    yield return StartCoroutine(CheckAddRound());
                    DisableViewCurrentPlayer();
                }
            }
            yield return null;

            Debug.Log("player turn done");
        }

        /// <summary>
        /// Queued by the WinRound popup: waits a second, shows the banner at the winner's slot,
        /// then either clears the table or, if a pickup update was saved, animates that pickup.
        /// CurrentTurnView 0 means the local player takes the cards.
        /// </summary>
        public IEnumerator ShowWinnerRound(int winnerIndex)
        {
            yield return new WaitForSeconds(1f);

            int viewIndexPlayer = GetViewIndexBaseDataIndex(winnerIndex);
            FirstTurnAnim.transform.SetParent(PlayersTransform[viewIndexPlayer], false);
            RectTransform rect = FirstTurnAnim.GetComponent<RectTransform>();
            rect.anchoredPosition = InGameViewConfigurator.FirstTurnNotificationPos;
            FirstTurnAnim.SetBool("ShowEffect", true);
            SFXManager.Instance.PlaySound(SFX.RoundWinner);
            yield return new WaitForSeconds(1f);
            Debug.Log("show winner done");
            if (!_isTakeCardFromPlayArea)
            {
                yield return StartCoroutine(ClearPlayArea());
            }
            else
            {
                _isTakeCardFromPlayArea = false;
                if (CurrentTurnView == 0)
                {
                    yield return StartCoroutine(TakeCardFromPlayArea(_takeFromPlayAreaCard));
                }
                else
                {
                    yield return StartCoroutine(TakeCardFromPlayAreaEnemy(_seatIndexTakeCardFromPlayAreaEnemy, _takeCardFromPlayAreaEnemyAmount));
                }
            }
        }

        /// <summary>
        /// Returns every card object from the first-card area and from each player's area to the
        /// factory pool, then empties the lists.
        /// </summary>
        public IEnumerator ClearPlayArea()
        {
            Debug.Log("clear play area");
            PlayAreaViewer pav = FirstPlayAreaViewer;
            int cardCount = pav.PlayerAreaCards.Count;
            for (int j = 0; j < cardCount; j++)
            {
                GameObject cObject = pav.PlayerAreaCards[j];
                Factory.AddPool(CardFactoryType.Other, cObject);
            }
            pav.PlayerAreaCards.Clear();

            for (int i = 0; i < PlayAreaViewer.Length; i++)
            {
                pav = PlayAreaViewer[i];
                cardCount = pav.PlayerAreaCards.Count;
                for (int j = 0; j < cardCount; j++)
                {
                    GameObject cObject = pav.PlayerAreaCards[j];
                    Factory.AddPool(CardFactoryType.Other, cObject);
                }
                pav.PlayerAreaCards.Clear();
            }

            Debug.Log("idle clear player area done");
            yield return null;
        }

        /// <summary>
        /// Another slot: play the put animation, lay the card and end that slot's turn visuals.
        /// Local slot: if PutCard has not shown the card yet, redraw the hand and lay it; if it
        /// has, rewrite the predicted object's sprites only when the server's card differs from the
        /// one sent.
        /// </summary>
        public IEnumerator PutCardAnimation(int indexView, Card putCard, Card sendCard, GameObject putCardObjectPrediction)
        {
            Debug.Log("put card player, my index : " + _mySeatIndex + ", put card index: " + indexView);

            if (putCard != null)
            {
                GameObject putCardObject;
                if (putCard.IsBooster)
                {
                    putCardObject = Factory.InstansiateCard(CardFactoryType.OpenBooster, putCard);
                }
                else
                {
                    putCardObject = Factory.InstansiateCard(CardFactoryType.Other, putCard);
                    
                }

                if (indexView != 0)
                {
                    Debug.Log("put animation " + indexView + " card : " + putCard.ToString());
                    Animator anim = CardAnim[indexView];
                    yield return StartCoroutine(_animationManager.WaitTriggerAnimationDone(anim, "Put","Idle"));
                    SetPlayArea(indexView, putCardObject);
                    DisableViewCurrentPlayer();
                }
                else
                {
                    if (!_hasPlayerPutCard)
                    {
                        PlayerPutCard();
                        SetPlayArea(indexView, putCardObject);
                    }
                    else
                    {
                        Debug.Log("wrong prediction card");
                        if (sendCard != null)
                        {
                            if (!CompareTwoCard(putCard, sendCard))
                            {
                                if (putCardObjectPrediction != null)
                                {
                                    if (putCard.IsBooster)
                                    {
                                        OpenBoosterCard openBooster = putCardObjectPrediction.GetComponent<OpenBoosterCard>();
                                        if (openBooster != null)
                                        {
                                            openBooster.SetSprite(Factory.TypeSymbol[(int) putCard.BoosterType]);
                                        }
                                        else
                                        {
                                            Debug.LogError("change prediction faill open booster null");
                                        }
                                    }
                                    Sprite cardSprite = Factory.CreateSprite(putCard.Type, putCard.Number);
                                    putCardObjectPrediction.GetComponent<Image>().sprite = cardSprite;
                                }
                                else
                                {
                                    Debug.LogError("put card object prediction null");
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("send card null");
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("put card null");
            }
            Debug.Log("put card done");
        }

        /// <summary>
        /// Builds the hand unsorted so the cards are read from index CardOnHands[_mySeatIndex] on,
        /// showing each in TempCardView after its draw animation. Example: 5 cards before and 7
        /// after shows indices 5 and 6. If the hand now holds a playable card, the temp cards go
        /// back to the pool and the sorted hand is redrawn.
        /// </summary>
        public IEnumerator DrawCardAnimation(CangkulanServer.Game.Card[] myCard)
        {
            CreateMyCard(myCard, false);
            Animator anim = CardAnim[CurrentTurnView];
            int amountCurrentCard = _myCard.Count;
            int amountAddCard = amountCurrentCard - CardOnHands[_mySeatIndex];
            int startIndexCard = CardOnHands[_mySeatIndex];
            for (int i = 0; i < amountAddCard; i++)
            {
                SFXManager.Instance.PlaySound(SFX.DrawCard);
                yield return StartCoroutine(_animationManager.WaitTriggerAnimationDone(anim, "Cangkul", "Idle"));
                _amountDeck--;
                DeckView.UpdateView(_amountDeck);
                Card c = _myCard[startIndexCard];
                GameObject cObject = Factory.InstansiateCard(CardFactoryType.Other,c);
                TempCardView.AddCard(cObject);

                startIndexCard++;
            }
            SetCardOnHands(_mySeatIndex, _amountCardAfterCangkul);
            Debug.LogErrorFormat("Current Play Type When Draw Card : {0}", CurrentPlayType.ToString());
            bool canPutCard = false;
            foreach (Card card in _myCard)
            {
                if (CurrentPlayType == card.Type || card.IsBooster)
                {
                    canPutCard = true;
                    break;
                }
            }

            if (canPutCard)
            {
                yield return new WaitForSeconds(0.5f);
                int cardCountTempCardView = TempCardView.Cards.Count;
                for (int i = 0; i < cardCountTempCardView; i++)
                {
                    GameObject cObject = TempCardView.RemoveCard(0);
                    Factory.AddPool(CardFactoryType.Other, cObject);
                }


                CreateMyCard(myCard, true);
                if (_myCard.Count <= MaxCardOnOwnerHand)
                {
                    CreateViewNormalCard();
                    AttachActionToCard();
                }
                else
                {
                    PlayerCardsViewer playerCardView = (PlayerCardsViewer)PlayerCardView[0];
                    if (!playerCardView.IsGrouping)
                    {
                        SFXManager.Instance.PlaySound(SFX.OpenCompile);
                    }
                    CreateViewGroupingCard((int)CurrentPlayType);
                }
            }
            
            Debug.Log("draw card done");
        }

        /// <summary>
        /// Local pickup of the open cards: ends the turn, empties every play area, plays the pickup
        /// animation, briefly shows the new cards, then redraws the sorted hand.
        /// _numberPlayerHasTurn becomes -1 so CheckAddRound's next increment gives 0.
        /// </summary>
        public IEnumerator TakeCardFromPlayArea(CangkulanServer.Game.Card[] myCard)
        {
            IsWaitProcessDone = true;
            _numberPlayerHasTurn = -1;
            CreateMyCard(myCard, false);
            Debug.Log("take card from play area, curren turn : " + CurrentTurn);
            int amountCurrentCard = _myCard.Count;
            int amountAddCard = amountCurrentCard - CardOnHands[_mySeatIndex];
            int startIndexCard = CardOnHands[_mySeatIndex];

            PlayAreaViewer pav = FirstPlayAreaViewer;
            int cardCount = pav.PlayerAreaCards.Count;
            for (int j = 0; j < cardCount; j++)
            {
                GameObject cObject = pav.PlayerAreaCards[j];
                Factory.AddPool(CardFactoryType.Other, cObject);
            }
            pav.PlayerAreaCards.Clear();

            for (int i = 0; i < PlayAreaViewer.Length; i++)
            {
                pav = PlayAreaViewer[i];
                cardCount = pav.PlayerAreaCards.Count;
                for (int j = 0; j < cardCount; j++)
                {
                    GameObject cObject = pav.PlayerAreaCards[j];
                    Factory.AddPool(CardFactoryType.Other, cObject);
                }
                pav.PlayerAreaCards.Clear();
            }

            Animator takeCardAnim = _takeCardFromPlayAreaAnim[0];

            yield return StartCoroutine(_animationManager.WaitTriggerAnimationDone(takeCardAnim, "Draw", "Idle"));

            for (int i = 0; i < amountAddCard; i++)
            {
                Card c = _myCard[startIndexCard];
                GameObject cObject = Factory.InstansiateCard(CardFactoryType.Other, c);
                TempCardView.AddCard(cObject);
                startIndexCard++;
            } 
            yield return new WaitForSeconds(0.5f);
            int cardCountTempCardView = TempCardView.Cards.Count;
            for (int i = 0; i < cardCountTempCardView; i++)
            {
                GameObject cObject = TempCardView.RemoveCard(0);
                Factory.AddPool(CardFactoryType.Other, cObject);
            }
            SetCardOnHands(_mySeatIndex, _amoutnCardBeforeTakeFromPlayArea);
            CreateMyCard(myCard, true);            
            if (_myCard.Count <= MaxCardOnOwnerHand)
            {
                CreateViewNormalCard();
            }
            else
            {
                var pv = (PlayerCardsViewer)PlayerCardView[0];
                int typeNotIndex;
                if (pv.IsGrouping)
                {
                    typeNotIndex = GVManager.LastNotGroupingIndex;
                }
                else
                {
                    SFXManager.Instance.PlaySound(SFX.OpenCompile);
                    typeNotIndex = (int)CurrentPlayType;
                }
                CreateViewGroupingCard(typeNotIndex);
            }
            Debug.Log("take card from play area done");

        }

        /// <summary>
        /// Enemy pickup: empties the play areas, plays that slot's pickup animation and adds one
        /// back per card gained.
        /// </summary>
        public IEnumerator TakeCardFromPlayAreaEnemy(int seatIndex, int amountCard)
        {
            Debug.Log("take card from play area enemy " + seatIndex);
            _numberPlayerHasTurn = -1;
            int viewIndexPlayer = GetViewIndexBaseDataIndex(seatIndex);
            EnemyCardsViewer cardViewer = (EnemyCardsViewer)PlayerCardView[viewIndexPlayer];

            PlayAreaViewer playAreView = FirstPlayAreaViewer;
            int cardCount = playAreView.PlayerAreaCards.Count;

            for (int j = 0; j < cardCount; j++)
            {
                GameObject cObj = playAreView.PlayerAreaCards[j];
                Factory.AddPool(CardFactoryType.Other, cObj);
            }
            
            playAreView.PlayerAreaCards.Clear();


            for (int i = 0; i < PlayAreaViewer.Length; i++)
            {
                playAreView = PlayAreaViewer[i];
                cardCount = playAreView.PlayerAreaCards.Count;
                for (int j = 0; j < cardCount; j++)
                {
                    GameObject cObj = playAreView.PlayerAreaCards[j];
                    Factory.AddPool(CardFactoryType.Other, cObj);
                }
                playAreView.PlayerAreaCards.Clear();
            }

            Animator takeCardAnim = _takeCardFromPlayAreaAnim[viewIndexPlayer];

            yield return StartCoroutine(_animationManager.WaitTriggerAnimationDone(takeCardAnim, "Draw", "Idle"));
            int initialCard = CardOnHands[seatIndex];

            int difference = amountCard - initialCard;

            cardCount = initialCard;
            Debug.Log("take card from play area enemy, initial : " + initialCard + ", expected card amount : " + amountCard);
            for (int i = 0; i < difference; i++)
            {
                cardCount++;
                GVManager.AddCardToCurrentEnemy(cardViewer, cardCount);
            }
            SetCardOnHands(seatIndex, amountCard);
            Debug.Log("take card from play enemy area done");
        }

        /// <summary>
        /// Shows the booster banner for 4 seconds only when animations are on in settings;
        /// otherwise it returns at once.
        /// </summary>
        public IEnumerator ShowBoosterEffect(Booster booster)
        {
            if (SettingManager.Instance.IsAnimationOn())
            {
                BoosterEffectImage.sprite = BoosterCardSprite[(int)booster];
                BoosterEffectPanel.SetActive(true);
                SFXManager.Instance.PlaySound(SFX.GeneralBoosterEffect);
                yield return new WaitForSeconds(4f);
                BoosterEffectPanel.SetActive(false);
                Debug.Log("idle show booster done");
            }
            else
            {
                Debug.Log("animation not play, animation off");
            }
        }

        /// <summary>
        /// Runs once all four seats have reported new counts after a Balance booster: clears every
        /// hand view, waits for the balance animation, redraws each hand from CardOnHands and
        /// refreshes the last-card markers.
        /// </summary>
        public IEnumerator Balance()
        {
            Debug.Log("wait card count balance");

            for (int j = 0; j < _playerNumber; j++)
            {
                GVManager.ClearCardView(PlayerCardView[j]);
            }

            Debug.Log("start anim balance");
            SFXManager.Instance.PlaySound(SFX.Balance);
            yield return StartCoroutine(_animationManager.WaitAnimationDone(_balanceAnimation,"balance_idle"));

            for (int i = 0; i < _playerNumber; i++)
            {
                Debug.Log("create new view");
                ActorProperties player = _listPlayer[i];
                if (player.SeatIndex == _mySeatIndex)
                {
                    CreateOwnerCardView(CurrentPlayType);
                }
                else
                {
                    int cardCount = CardOnHands[player.SeatIndex];
                    int viewIndexPlayer = GetViewIndexBaseDataIndex(player.SeatIndex);
                    EnemyCardsViewer cardViewer = (EnemyCardsViewer)PlayerCardView[viewIndexPlayer];
                    GVManager.CreateEnemyViewCard(cardViewer, cardCount);
                }
            }


            for (int i = 0; i < _playerNumber; i++)
            {
                int seatIndex = _listPlayer[i].SeatIndex;
                int cardCount = CardOnHands[seatIndex];
                int viewIndexPlayer = GetViewIndexBaseDataIndex(seatIndex);
                Animator lastCardAnim = LastCardAnim[viewIndexPlayer];
                if (cardCount == 1)
                {
                    lastCardAnim.SetBool("ShowEffect", true);
                    SFXManager.Instance.PlaySound(SFX.LastCard);
                }
                else
                {
                    lastCardAnim.SetBool("ShowEffect", false);
                }
            }
            Debug.Log("balance done");
        }

        /// <summary>
        /// Swaps two hands on screen once both card updates are in: index 0 is the first seat
        /// reported and index 1 the second.
        /// </summary>
        public IEnumerator Exchange()
        {
            Debug.Log("do exchange ");

            int currentPlayerSeatIndex = _seatIndexPlayerExchange[0];
            int selectedPlayerSeatIndex = _seatIndexPlayerExchange[1];
            int currentPlayerIndexView = GetViewIndexBaseDataIndex(currentPlayerSeatIndex);
            int selectedPlayerIndexView = GetViewIndexBaseDataIndex(selectedPlayerSeatIndex);
            Debug.Log("current player " + currentPlayerSeatIndex + ", selected player : " + selectedPlayerSeatIndex + ", current view : " + currentPlayerIndexView +
                ", selected view : " + selectedPlayerIndexView);

            // CardOnHands already holds the counts after the swap, so swapping the two entries
            // fills the panel with the counts from before it. Example: seats 1 and 3 now hold 2
            // and 5, so the panel shows 5 and 2. When the local player is the current one,
            // SelectExchange filled the panel earlier.
            if (CurrentTurnView != 0)
            {

                int[] cardOnHands = new int[_playerNumber];
                for (int i = 0; i < _playerNumber; i++)
                {
                    if (i == currentPlayerSeatIndex)
                    {
                        cardOnHands[i] = CardOnHands[selectedPlayerSeatIndex];
                    }
                    else if (i == selectedPlayerSeatIndex)
                    {
                        cardOnHands[i] = CardOnHands[currentPlayerSeatIndex];
                    }
                    else
                    {
                        cardOnHands[i] = CardOnHands[i];
                    }

                }
                SetCardAmountExchangePanel(cardOnHands);
            }
            _exchangeViewManager.OpenExchangePanel(true);
            yield return new WaitForSeconds(1f);
            SFXManager.Instance.PlaySound(SFX.Exchange);
            Animator exchangeAnim = _exchangeViewManager.GetAnimatorExchange(currentPlayerIndexView, selectedPlayerIndexView);
             yield return StartCoroutine(_animationManager.WaitTriggerAnimationDone(exchangeAnim,"Exchange","exchange_idle"));

            GVManager.ClearCardView(PlayerCardView[currentPlayerIndexView]);
            GVManager.ClearCardView(PlayerCardView[selectedPlayerIndexView]);

            if (currentPlayerSeatIndex == _mySeatIndex)
            {
                CreateOwnerCardView(CurrentPlayType);
            }
            else
            {
                GVManager.CreateEnemyViewCard((EnemyCardsViewer)PlayerCardView[currentPlayerIndexView], CardOnHands[currentPlayerSeatIndex]);
            }

            if (selectedPlayerSeatIndex == _mySeatIndex)
            {
                CreateOwnerCardView(CurrentPlayType);
            }
            else
            {
                GVManager.CreateEnemyViewCard((EnemyCardsViewer)PlayerCardView[selectedPlayerIndexView], CardOnHands[selectedPlayerSeatIndex]);
            }

            _exchangeViewManager.CloseExchangePanel();

            // A hand left with one card gets the last-card marker; otherwise the marker is
            // cleared.
            Animator lastCardAnim = LastCardAnim[currentPlayerIndexView];
            if (CardOnHands[currentPlayerSeatIndex] == 1)
            {
                lastCardAnim.SetBool("ShowEffect", true);
                SFXManager.Instance.PlaySound(SFX.LastCard);
            }
            else
            {
                lastCardAnim.SetBool("ShowEffect", false);
            }

            lastCardAnim = LastCardAnim[selectedPlayerIndexView];
            if (CardOnHands[selectedPlayerSeatIndex] == 1)
            {
                lastCardAnim.SetBool("ShowEffect", true);
                SFXManager.Instance.PlaySound(SFX.LastCard);
            }
            else
            {
                lastCardAnim.SetBool("ShowEffect", false);
            }
            Debug.Log("exchange done");
        }

        IEnumerator WildCard()
        {
            Debug.Log("play wild card");
            _wildCardEffect.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            _wildCardEffect.SetActive(false);
        }

        IEnumerator AddRound()
        {
            Debug.Log("addround");
            _addRoundEffect.SetActive(true);
            yield return new WaitForSeconds(1);
            _addRoundEffect.SetActive(false);
        }

        /// <summary>
        /// Called at each turn end. When the lap reaches four turns it restarts at 0 and, if rounds
        /// are owed, plays one AddRound effect and pays one off. Example: 2 owed leaves 1 after a
        /// full lap.
        /// </summary>
        IEnumerator CheckAddRound()
        {
            Debug.Log("check add round");
            _numberPlayerHasTurn++;
            Debug.Log("number player has turn : " + _numberPlayerHasTurn + " additional Round : " + _additionalRound);
            if (_numberPlayerHasTurn == _playerNumber)
            {
                _numberPlayerHasTurn = 0;
                if (_additionalRound > 0)
                {
                    yield return StartCoroutine(AddRound());
                    _additionalRound--;
                }
            }
        }

        /// <summary>
        /// Start-up gate: waits for all four players, fills their views, then waits for every hand
        /// count, the deck count, the local seat and, on rejoin, the round number. A fresh game
        /// then leaves the gathering phase, sends analytics and starts EventWatcher; a rejoin
        /// instead arms OnTurnChanged to rebuild the table.
        /// </summary>
        IEnumerator WaitingPlayerReady()
        {
            Debug.Log("waiting player read card");
            while (_listPlayer == null || (_listPlayer != null && _listPlayer.Length < _playerNumber))
            {
                Debug.Log("status (listplayer : " + _listPlayer + ")");
                yield return null;
            }
            Debug.Log("wait listplayer done, player length " + _listPlayer.Length);
            yield return StartCoroutine(InitPlayerView());
            while (!IsAllPlayerReady() || _amountDeck == -1 || _mySeatIndex == -1 || (_isRejoin && _currentRound == -1))
            {
                Debug.Log("status (isallplayerready : " + IsAllPlayerReady() + "), (_amountDeck : " + _amountDeck + "), (_mySeatIndex : " + _mySeatIndex + "), (_currentRound : " + _currentRound +
                    "), (_rejoin : " + _isRejoin);
                yield return null;
            }
            if (_isRejoin)
            {
                Debug.Log("wait round end and last player turn ");
                _isReadyListenPlayerTurn = true;
                
            }
            else
            {
                _isWaitingReady = false;
                SendMultiPlayerGameAnalytics();
                StartCoroutine(EventWatcher());
                LoadingNotificationManager.Instance.CloseNotification();
            }
            Debug.Log("first draw card done, list event " + _listEvent.Count);
        }

        /// <summary>
        /// Ends the game: EventWatcher stops looping after this, the in-game state is cleared, chat
        /// and the leave prompt close, the local player's gems are updated, the result panel is
        /// filled and the win or lose sound plays.
        /// </summary>
        IEnumerator ShowWinnerRound(GameResult result)
        {
            Debug.Log("show winner");
            _isGameDone = true;
            IsWaitProcessDone = true;
            Debug.Log("save ingame state to true");
            LansaRen.Cangkulan.Controller.Menu.MyDataManager.Instance.SaveInGameState(false);
            if (CManager != null)
            {
                CManager.CloseChatWindow();
            }
            if (_warningLeaveGameNotification != null)
            {
                _warningLeaveGameNotification.SetActive(false);
            }

            if (result != null)
            {
                int playerLength = result.Actors.Count;
                ActorProperties myActor = _networkControllerClient.MyActor;
                if (playerLength == _playerNumber)
                {
                    for (int i = 0; i < _playerNumber; i++)
                    {
                        ActorResult tempActor = result.Actors[i];
                        if (tempActor != null)
                        {
                            if (tempActor.ActorNumber == myActor.ActorNumber)
                            {
                                // Net change is gains plus bonus minus losses and penalty.
                                // Example: 100 + 30 + 10 - 0 - 0 = 140.
                                MyData.Instance.Gem = MyData.Instance.Gem + tempActor.GetGem + tempActor.GetGemBonus -
                                                      tempActor.LoseGem - tempActor.LoseGemPenalty;
                                Debug.Log("get bonus gem : " + (tempActor.GetGem + tempActor.GetGemBonus) +
                                          ", lose gem : " + (tempActor.LoseGem + tempActor.LoseGemPenalty) +
                                          ", my current gem : " +
                                          MyData.Instance.Gem);
                                break;
                            }
                        }
                        else
                        {
                            Debug.LogError("temp actor null, updated my gem failed");
                        }
                    }
                }
                else
                {
                    Debug.LogError("player number : " + playerLength + ", expected : " + _playerNumber);
                }



                _gameResultViewer.UpdateView(ConvertGameResultData(result));

                

                int indexWinner = FindPlayerSeatIndexByActorNumber(result.WinnerActor.ActorNumber);
                if (indexWinner != -1)
                {
                    if (indexWinner == _mySeatIndex)
                    {
                        CangkulanAnalytics.SendGameResultWinAnalytics();
                        SFXManager.Instance.PlaySound(SFX.Win);
                    }
                    else
                    {
                        CangkulanAnalytics.SendGameResultLoseAnalytics();
                        SFXManager.Instance.PlaySound(SFX.Lose);
                    }
                }
                else
                {
                    Debug.LogError("winner not found");
                    SFXManager.Instance.PlaySound(SFX.Lose);
                }
            }
            else
            {
                Debug.LogError("result null");
            }
            yield return null;
        }

        private void OnInterstitialLoaded()
        {
            Debug.Log("OnInterstitialLoaded multi player");
            _isAdLoaded = true;
        }

        private void OnInterstitialFailedLoading()
        {
            Debug.Log("OnInterstitialFailedLoading multi player");
            _isAdLoaded = false;
        }

        /// <summary>
        /// Carries out the pending action after an ad: a confirmed game-done loads the main menu; a
        /// cancelled rejoin switches to offline mode; otherwise a restart asks the server to
        /// restart, and anything else leaves the room with _isLeaveGame set so the lobby state
        /// loads the menu.
        /// </summary>
        private void OnInterstitialClosed()
        {
            Debug.Log("OnInterstitialClosed");
            if (!_isConfirmGameIsDone)
            {
                if (!_isCancelRejoin)
                {
                    if (_isRestartGame)
                    {
                        LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                        _networkControllerClient.RestartGame();
                    }
                    else
                    {
                        Debug.Log("leave room");
                        _isLeaveGame = true;
                        LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                        _networkControllerClient.LeaveRoom();
                    }
                }
                else
                {
                    LoginManager.Instance.SetOfflineMode();
                }
            }
            else
            {
                Application.LoadLevel("MainMenu");
            }
        }

        /// <summary>
        /// Reports how many seats hold a user id other than -1, the room's minimum bet and the
        /// first booster in use; with none in use, -1 is cast to Booster.
        /// </summary>
        private void SendMultiPlayerGameAnalytics()
        {
            Debug.Log("SendMultiPlayerGameAnalytics");
            int numberPlayer = 0;
            int playerCount = _listPlayer.Length;
            for (int i = 0; i < playerCount; i++)
            {
                if (_listPlayer[i] != null && _listPlayer[i].UserID != -1)
                {
                    numberPlayer++;
                }
            }
            int selectedBooster = -1;
            int length = MyData.Instance.UseBoosterStatus.Length;
            for (int i = 0; i < length; i++)
            {
                if (MyData.Instance.UseBoosterStatus[i])
                {
                    selectedBooster = i;
                    break;
                }
            }
            CangkulanAnalytics.SendMultiPlayerGameAnalytics(numberPlayer, _networkControllerClient.CurrentRoomProperties.MinimalBetting, ((Booster)selectedBooster).ToString());
        }

        /// <summary>
        /// Call when player put card
        /// </summary>
        /// <param name="indexCard"></param>
        public void PutCard(int indexCard)
        {
            // Sends the chosen card and shows it at once. A booster's type picks the effect sent,
            // and a copy of the sent card is kept for PutCardAnimation. The card leaves the local
            // hand before the server answers.
            Debug.Log("put card " + indexCard);
            IsPutCard = true;
            IndexPutCard = indexCard;
            
            _putCard = _myCard[IndexPutCard];
            CangkulanServer.Game.Card sendCard = new CangkulanServer.Game.Card(_putCard.CardIndex);
            if (_putCard.IsBooster)
            {
                if (_putCard.Type == CardType.Wild)
                {
                    sendCard.SetEffect(CangkulanServer.Game.Card.CardEffect.WildCard);
                }
                else if (_putCard.Type == CardType.AddRound)
                {
                    sendCard.SetEffect(CangkulanServer.Game.Card.CardEffect.DoubleRound);
                }
                else if (_putCard.Type == CardType.Balance)
                {
                    sendCard.SetEffect(CangkulanServer.Game.Card.CardEffect.BalanceCard);
                }
                else if (_putCard.Type == CardType.Exchange)
                {
                    sendCard.SetEffect(CangkulanServer.Game.Card.CardEffect.ExchangeCard);
                }
                Debug.Log("send booster : " + sendCard.Effect.ToString());
            }
            _sendCard = new Card(sendCard);
            _networkControllerClient.SendCard(sendCard);
            Debug.Log("send card index " + _sendCard.CardIndex);
            _myCard.RemoveAt(IndexPutCard);
            int amountCurrentCard = _myCard.Count;
            SetCardOnHands(_mySeatIndex, amountCurrentCard);
            if (amountCurrentCard == 1)
            {
                LastCardAnim[0].SetBool("ShowEffect", true);
                SFXManager.Instance.PlaySound(SFX.LastCard);
            }
            PlayerPutCard();
            Debug.Log("play area count : " + _playArea.Count);
            // A booster that opens an empty table needs a play type, so the type chooser is queued
            // and shows the card later. Otherwise the card is laid now as a prediction.
            if (_playArea != null && _playArea.Count == 0 && _putCard.IsBooster)
            {
                AddEvent(SelectPlayType());
            }
            else
            {
                
                // An Exchange booster leaves the glow and timer up through the exchange that
                // follows.
                if (!_putCard.IsBooster || (_putCard.IsBooster && _putCard.Type != CardType.Exchange))
                {
                    DisableViewCurrentPlayer();
                    
                }
                _hasPlayerPutCard = true;
                if (_putCard.IsBooster)
                {
                    // A booster laid on a non-empty table takes the current play type.
                    _putCard.BoosterType = CurrentPlayType;
                    _putCardObject = Factory.InstansiateCard(CardFactoryType.OpenBooster, _putCard);
                    
                }
                else
                {
                    _putCardObject = Factory.InstansiateCard(CardFactoryType.Other, _putCard);
                }

                SetPlayArea(CurrentTurnView, _putCardObject);
            }
        }

        /// <summary>
        /// Takes the play type from the first open card.
        /// </summary>
        private void SetCurrentPlayType(CangkulanServer.Game.Card[] playArea)
        {
            Debug.LogError("Current play Type : " + playArea[0].Name);
            CurrentPlayType = (CardType)playArea[0].Type;
        }

        /// <summary>
        /// Maps a hand index to a card slot in the grouped view. A new slot starts at each change
        /// of type, and every card of the type left ungrouped or booster gets its own slot. The card at
        /// indexCardOnHands itself is not counted.
        /// </summary>
        public int GetIndexView(int indexCardOnHands)
        {
            // Example: hand types 0, 0, 1, 1 with LastNotGroupingIndex 1 and index 4 gives slots
            // at cards 0, 2 and 3, so 3.
            int indexView = 0;
            int prevType = -1;
            for (int i = 0; i < indexCardOnHands; i++)
            {
                Card c = _myCard[i];
                // Cards of LastNotGroupingIndex and boosters always add a slot, so they are never folded into a
                // group.
                if ((int)c.Type != prevType || (int)c.Type == GVManager.LastNotGroupingIndex || c.IsBooster)
                {
                    prevType = (int)c.Type;
                    indexView++;
                }
            }
            return indexView;
        }

        /// <summary>
        /// Attaches tap actions to the flat hand, with -1 as play type when the table is empty.
        /// </summary>
        public void AttachActionToCard()
        {
            PlayerCardsViewer pcv = (PlayerCardsViewer) PlayerCardView[0];
            int currentPlayType;
            if (IsPlayAreaEmpty)
            {
                currentPlayType = -1;
            }
            else
            {
                currentPlayType = (int)CurrentPlayType;
            }
            Debug.Log("attach action player " + currentPlayType + " mycard : " + _myCard.Count + ", view card : " + pcv.Cards.Count);
            GVManager.AttachActionToCard(_myCard, pcv, currentPlayType, PutCard);
        }

        public void AttachActionToGroupingCard(int typeNotGroup)
        {
            PlayerCardsViewer pcv = (PlayerCardsViewer)PlayerCardView[0];
            int playType;
            if (IsPlayAreaEmpty)
            {
                playType = -1;
            }
            else
            {
                playType = (int)CurrentPlayType;
            }
            GVManager.AttachActionToGroupingCard(_myCard, pcv, playType, typeNotGroup, PutCard, CreateViewGroupingCard, IsPutCard);

        }

        /// <summary>
        /// Any card is playable on an empty table; otherwise a card of the play type or any
        /// booster.
        /// </summary>
        public bool CanCurrentPlayerPutCard()
        {
            if (IsPlayAreaEmpty)
            {
                return true;
            }
            foreach (Card card in _myCard)
            {
                if (CurrentPlayType == card.Type || card.IsBooster)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsAllPlayerReady()
        {
            for (int i = 0; i < _playerNumber; i++)
            {
                if (CardOnHands[i] == -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The current player has emptied their hand.
        /// </summary>
        private bool IsGameDone()
        {
            return CardOnHands[CurrentTurn] == 0;
        }

        /// <summary>
        /// Hides the button first so a second tap cannot send another request; the cards come back
        /// through OnCardUpdated with RecieveCardFrom.Deck.
        /// </summary>
        public void DrawCard()
        {
            DrawButton.SetActive(false);
            _networkControllerClient.CangkulCard();
            IsDrawCard = true;
        }

        public void ChooseType(int type)
        {
            _selectedChangeType = type;
        }

        public int CountCardType(CardType type)
        {
            int amountCommon = 0;
            for (int i = 0; i < _myCard.Count; i++)
            {
                Card c = _myCard[i];
                if (c.Type == type)
                {
                    amountCommon++;
                }
            }
            return amountCommon;
        }

        /// <summary>
        /// Returns the seat index, not the array position; FindPlayerIndexByActorNumber returns the
        /// position. -1 when not found or when the list is not set.
        /// </summary>
        public int FindPlayerSeatIndexByActorNumber(int number)
        {
            if (_listPlayer != null)
            {
                foreach (var p in _listPlayer)
                {
                    if (p.ActorNumber == number)
                    {
                        return p.SeatIndex;
                    }
                }
            }
            else
            {
                Debug.LogError("player with seat number : " + number + ", not found, _listplayer null");
            }
            
            return -1;
        }

        public int FindPlayerIndexByActorNumber(int actorNumber)
        {
            for (int i = 0; i < _listPlayer.Length; i++)
            {
                if (_listPlayer[i].ActorNumber == actorNumber)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Rotates seats so the local seat is slot 0 and the others follow in seat order. Example:
        /// local seat 2 maps seat 2 to 0, 3 to 1, 0 to 2 and 1 to 3. Adding _playerNumber first
        /// keeps the sum non-negative.
        /// </summary>
        public int GetViewIndexBaseDataIndex(int actorSeatIndex)
        {
            int viewIndex = (_playerNumber - _mySeatIndex);
            viewIndex += actorSeatIndex;
            viewIndex %= _playerNumber;
            return viewIndex;
        }

        /// <summary>
        /// Replaces _myCard from the server cards. Sorted mode inserts each card before the first
        /// one of higher type, or same type and higher number, so equal cards keep their order.
        /// Example: into [(type 0, 5), (type 1, 2)] a (type 0, 7) goes to index 1. Unsorted mode
        /// keeps the server order.
        /// </summary>
        public void CreateMyCard(CangkulanServer.Game.Card[] cards, bool isSort)
        {
            if (_myCard != null)
            {
                _myCard.Clear();
                Card cardData;
                Card tempCompileCard;
                bool added;

                int length = cards.Length;
                if (isSort)
                {
                    for (int i = 0; i < length; i++)
                    {
                        tempCompileCard = new Card(cards[i]);
                        added = false;
                        for (int j = 0; j < _myCard.Count; j++)
                        {
                            cardData = _myCard[j];
                            if (tempCompileCard.Type < cardData.Type || (tempCompileCard.Type == cardData.Type && tempCompileCard.Number < cardData.Number))
                            {
                                added = true;
                                _myCard.Insert(j, tempCompileCard);
                                break;
                            }
                        }
                        if (!added)
                        {
                            _myCard.Add(tempCompileCard);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < length; i++)
                    {
                        tempCompileCard = new Card(cards[i]);
                        _myCard.Add(tempCompileCard);
                    }
                }
                string textDebug = string.Empty;
                foreach (var c in cards)
                {
                    textDebug += "(Number : " + c.Number + ", Type : " + c.Type + ", effect : " + c.Effect + "),";
                }
                Debug.Log(textDebug);
            }
            else
            {
                Debug.LogError("create my card fail, _myCard null");
            }
        }

        /// <summary>
        /// Converts to client cards, giving boosters the current play type; returns null for a null
        /// input.
        /// </summary>
        public List<Card> ConvertCardFromServerToClientModel(CangkulanServer.Game.Card[] cards, CardType currentPlayType)
        {
            if (cards != null)
            {
                List<Card> convertResult = new List<Card>();
                for (int i = 0; i < cards.Length; i++)
                {
                    Card temp = new Card(cards[i]);
                    if (temp.IsBooster)
                    {
                        temp.BoosterType = currentPlayType;
                    }
                    convertResult.Add(temp);
                }
                return convertResult;
            }
            Debug.Log("convert card from servet to client model failed, cards from server null");
            return null;
        }

        /// <summary>
        /// Ends local input: hides the type panel and draw button, marks the turn done (which stops
        /// StartTimer and the choice waits), ends the turn visuals and removes tap actions, or
        /// rebuilds the grouped view with IsPutCard now true.
        /// </summary>
        public void DisablePlayer()
        {
            PlayerCardsViewer cView = (PlayerCardsViewer) PlayerCardView[0];

            SelectTypePanel.SetActive(false);

            DrawButton.SetActive(false);

            IsWaitProcessDone = true;
            IsPutCard = true;
            DisableViewCurrentPlayer();
            if (cView.IsGrouping)
            {
                CreateViewGroupingCard(GVManager.LastNotGroupingIndex);
            }
            else
            {
                GVManager.DeattachActionFromCard(cView);
            }
        }

        /// <summary>
        /// Old listeners are removed first so repeated InitPlayerView calls do not stack handlers;
        /// a click only stores the actor number for SelectExchange.
        /// </summary>
        public void SetSendExchangeButton(Button b, int actorNumber)
        {
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(delegate { SendExchangeCard(actorNumber); SFXManager.Instance.PlaySound(SFX.TapButton); });
        }

        private void SendExchangeCard(int actorNumber)
        {
            _selectedExchange = actorNumber;
        }

        /// <summary>
        /// Works only in a game room and with gems at least the room's minimum bet; with an ad
        /// loaded the restart is sent when the ad closes, otherwise right away. Too few gems opens
        /// the buy-gem panel.
        /// </summary>
        public void RestartGame()
        {
            _warningLeaveGameNotification.SetActive(false);
            Debug.LogFormat("Restart, my gem : {0}, room bet : {1}, state network {2}", MyData.Instance.Gem, _networkControllerClient.CurrentRoomProperties.MinimalBetting, _networkControllerClient.State.ToString());
            if (_networkControllerClient.State == NetworkController.NetworkState.OnGame)
            {
                if (MyData.Instance.Gem >= _networkControllerClient.CurrentRoomProperties.MinimalBetting)
                {
                    CangkulanAnalytics.SendRestartGameAnalytics();
                    if (_isAdLoaded)
                    {
                        _isRestartGame = true;
                        GoogleMobileAd.ShowInterstitialAd();
                    }
                    else
                    {
                        LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                        _networkControllerClient.RestartGame();
                    }
                }
                else
                {
                    CangkulanAnalytics.SendExitGameAnalytics();
                    _gemNotEnoughPanel.SetActive(true);
                }
            }
            else if (_networkControllerClient.State == NetworkController.NetworkState.OnLobby)
            {
                WarningNotificationManager.Instance.ShowNotification("Room tidak ditemukan");
            }
            else
            {
                Debug.LogError("action not define on this state : " + _networkControllerClient.State.ToString());
            }
        }

        /// <summary>
        /// Clears the in-game state before leaving, then leaves through ShowAdsLeaveRoom.
        /// </summary>
        public void LeaveGame()
        {
            Debug.Log("leave game");
            LansaRen.Cangkulan.Controller.Menu.MyDataManager.Instance.SaveInGameState(false);
            if (_isGameDone)
            {
                CangkulanAnalytics.SendExitGameAnalytics();
            }            
            _warningLeaveGameNotification.SetActive(false);
            ShowAdsLeaveRoom();
        }

        /// <summary>
        /// One flag per seat for Balance, cleared at every turn start.
        /// </summary>
        private void ResetBalanceListener()
        {
            for (int i = 0; i < _playerNumber; i++)
            {
                _updateNewCardBalanceListener[i] = false;
            }
        }

        private bool IsAllBalanceInformationCame()
        {
            for (int i = 0; i < _playerNumber; i++)
            {
                if (_updateNewCardBalanceListener[i] == false)
                {
                    return false;
                }
            }
            return true;
        }

        public void OpenSettingWindow()
        {
            SettingManager.Instance.OpenWindow();
        }

        /// <summary>
        /// Orders results for the panel: the winner goes to index 0 and the others to 1, 2, 3 in
        /// list order, with losses as negative gem values. Example: a winner third of four puts
        /// actors 0, 1 and 3 at indices 1, 2 and 3. More actors than seats returns null.
        /// </summary>
        private GameResultData[] ConvertGameResultData(GameResult results)
        {
            int resultLength = results.Actors.Count;
            Debug.Log("result length " + resultLength);
            GameResultData[] converted = null;
            if (resultLength <= _playerNumber)
            {
                converted = new GameResultData[resultLength];
                int loserIndex = 1;
                for (int i = 0; i < resultLength; i++)
                {
                    int numberIndex;
                    ActorResult r = results.Actors[i];
                    if (r.ActorNumber == results.WinnerActor.ActorNumber)
                    {
                        numberIndex = 0;
                    }
                    else
                    {
                        numberIndex = loserIndex;
                        loserIndex++;
                    }
                    GameResultData data = new GameResultData();
                    data.Name = r.ActorName;
                    data.Exp = r.GetExp;
                    data.ProfilePicture = FacebookProfilePictureLoader.Instance.GetPicture(r.FBID);
                    if (numberIndex == 0)
                    {
                        data.Gem = r.GetGem;
                        data.GemBonus = r.GetGemBonus;
                        data.WinningStreak = results.WinStreak;
                    }
                    else
                    {
                        data.Gem = -1 * r.LoseGem;
                        data.GemBonus = -1 * r.LoseGemPenalty;
                    }

                    if (data.ProfilePicture != null)
                    {
                        Debug.Log("actor id : " + r.ActorNumber + ", fb id : " + r.FBID + ", " + data.ProfilePicture.name);
                    }
                    else
                    {
                        Debug.Log("actor id : " + r.ActorNumber + ", fb id : " + r.FBID + ", picture null");
                    }
                    converted[numberIndex] = data;
                }
            }
            else
            {
                Debug.LogError("jumlah result melewati batas");
            }
            return converted;
        }

        public void ExitGame()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("ExitMultiPlayerScreen");
            _warningLeaveGameNotification.SetActive(true);
        }

        public void CancelExitGame()
        {
            _warningLeaveGameNotification.SetActive(false);
            CangkulanAnalytics.SendCurrentScreenAnalytics("MainMenuScreen");
        }

        /// <summary>
        /// Sets _isLeaveGame so reaching the lobby loads the main menu.
        /// </summary>
        public void AcceptExitGame()
        {
            _isLeaveGame = true;
            LeaveGame();
        }

        /// <summary>
        /// Gives up the rejoin and clears the in-game state; offline mode follows, after an ad if
        /// one is loaded.
        /// </summary>
        public void CancelRejoin()
        {
            Debug.Log("leave game");
            _isRejoin = false;
            LansaRen.Cangkulan.Controller.Menu.MyDataManager.Instance.SaveInGameState(false);
            if (_isAdLoaded)
            {
                _isCancelRejoin = true;
                GoogleMobileAd.ShowInterstitialAd();
            }
            else
            {
                LoginManager.Instance.SetOfflineMode();
            }
        }

        /// <summary>
        /// Starts a rejoin from the in-scene prompt: reconnects the session, starts the timeout and
        /// watches it.
        /// </summary>
        public void Rejoin()
        {
            Debug.Log("rejoin");
            _isRejoin = true;

            LoginManager.Instance.ConnectCurrentSession();
            LoadingNotificationManager.Instance.ShowNotification("Mengecek koneksi...");
            TimeoutManager.Instance.StartTimer();
            StartCoroutine(WatchRejoinTimeout());
            _rejoinNotification.SetActive(false);
        }

        /// <summary>
        /// Waits until the timeout fires or the rejoin ends another way. If still rejoining at
        /// timeout it disconnects, which OnStateChanged turns into a return to the main menu.
        /// </summary>
        IEnumerator WatchRejoinTimeout()
        {
            Debug.Log("watch timeout");
            while (!TimeoutManager.Instance.IsTimeup && _isRejoin)
            {
                Debug.Log("waiting time is up");
                yield return null;
            }
            if (_isRejoin)
            {
                if (TimeoutManager.Instance.IsTimeup)
                {
                    Debug.Log("Send Disconnect");
                    _networkControllerClient.Disconnect();
                }
                else
                {                    
                    DoDisconnectAction();
                }
            }
        }

        /// <summary>
        /// Equal when types match and either both are boosters with the same BoosterType or neither
        /// is a booster and the numbers match.
        /// </summary>
        private bool CompareTwoCard(Card card1, Card card2)
        {
            if (card1.Type == card2.Type)
            {
                if (card1.IsBooster)
                {
                    if (card2.IsBooster)
                    {
                        if (card1.BoosterType == card2.BoosterType)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                else
                {
                    if (card2.IsBooster)
                    {
                        return false;
                    }
                    else
                    {
                        if (card1.Number == card2.Number)
                        {
                            return true;
                        }
                        return false;
                    }                    
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Queues only once gathering is over, or during the first round so the deal events wait
        /// for EventWatcher; any other event is dropped.
        /// </summary>
        private void AddEvent(IEnumerator evnt)
        {
            Debug.Log("_waitingReady : " + _isWaitingReady + ", _isFirstRound : " + _isFirstRound);
            if (!_isWaitingReady || _isFirstRound)
            {
                Debug.Log("add event " + evnt.ToString());
                _listEvent.Enqueue(evnt);
            }
            else
            {
                Debug.Log("ignore event " + evnt.ToString());
            }
        }

        private void ShowActorId()
        {
            if (_listPlayer != null)
            {
                int playerLength = _listPlayer.Length;
                string actorIds = string.Empty;
                for (int i = 0; i < playerLength; i++)
                {
                    actorIds += "(actor index : " + i + ", id : " + _listPlayer[i].ActorNumber + "), ";
                }
                Debug.Log(actorIds);
            }
            else
            {
                Debug.LogError("show actor id failed, _listplayer null");
            }
            
        }

        public void OpenInstructionWindow()
        {
            InstructionManager.Instance.OpenInstructionWindow();
        }

        /// <summary>
        /// Both answers leave the room; MenuController.IsBuyGem is set to the answer before
        /// leaving.
        /// </summary>
        public void AcceptBuyGemNotEnough()
        {
            Debug.Log("AcceptBuyGemNotEnough");
            MenuController.IsBuyGem = true;
            _gemNotEnoughPanel.SetActive(false);
            ShowAdsLeaveRoom();
        }

        public void CancelBuyGemNotEnough()
        {
            Debug.Log("CancelBuyGemNotEnough");
            MenuController.IsBuyGem = false;
            _gemNotEnoughPanel.SetActive(false);
            ShowAdsLeaveRoom();
        }

        /// <summary>
        /// Leaving path: an ad if one is loaded, after which OnInterstitialClosed leaves; otherwise
        /// leave the room from a game, or load the menu straight from the lobby.
        /// </summary>
        private void ShowAdsLeaveRoom()
        {
            Debug.Log("ShowAdsLeaveRoom");
            if (_isAdLoaded)
            {
                _isRestartGame = false;
                GoogleMobileAd.ShowInterstitialAd();
            }
            else
            {
                LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                if (_networkControllerClient.State == NetworkController.NetworkState.OnGame)
                {
                    _isLeaveGame = true;
                    _networkControllerClient.LeaveRoom();
                    
                }
                else if (_networkControllerClient.State == NetworkController.NetworkState.OnLobby)
                {
                    Application.LoadLevel("MainMenu");
                }
                else
                {
                    Debug.LogError("action not define on this state : " + _networkControllerClient.State.ToString());
                }
            }
        }

        /// <summary>
        /// Stops the game loop flag and shows the rejoin prompt.
        /// </summary>
        private void DoDisconnectAction()
        {
            StopCoroutine(WaitingPlayerReady());
            _isGameDone = true;
            _rejoinNotification.SetActive(true);
            LoadingNotificationManager.Instance.CloseNotification();
        }

        private void SetCardOnHands(int seatIndex, int cardNumber)
        {
            Debug.LogFormat("SetCardOnHands seatIndex : {0}, cardNumber : {1}", seatIndex, cardNumber);
            CardOnHands[seatIndex] = cardNumber;
        }

        /// <summary>
        /// The flag makes the ad's close callback load the main menu directly.
        /// </summary>
        public void ConfirmGameIsDone()
        {
            LansaRen.Cangkulan.Controller.Menu.MyDataManager.Instance.SaveInGameState(false);
            _isConfirmGameIsDone = true;
            _rejoinGameIsDonePanel.SetActive(false);
            ShowAdsLeaveRoom();
        }

    }
}
