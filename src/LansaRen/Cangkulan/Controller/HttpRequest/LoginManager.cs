/*
 * Runs the startup login chain for the game: a version check, Facebook setup, device registration,
 * a server login as a Facebook user or a guest, a push-notification status step, a daily-login
 * reward check and reward-system setup, and finally a game-server connection using the session id.
 * Each step is an asynchronous request or SDK callback wired up in Awake and Start, and each
 * completion handler sends the next request. When a step fails, control goes to the offline-mode
 * panel, or, while a guest account is being upgraded, back to the existing session. The steps
 * share the _loginType, _isGuestToFacebookLogin and _isConnected flags, PlayerPrefs keys such as
 * HasLogin, LoginType and Name, and the MyData singleton. While the first loading panel is
 * visible, the progress bar moves forward as each step completes (0.1, 0.3 or 0.5, 0.6, 0.7, 0.8
 * or 0.9) and is set to 1 when the chain ends or fails.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaRen.PHPServerConn.HttpRequest.Auth;
using LansaRen.PHPServerConn.HttpRequest.User;
using LansaRen.PHPServerConn.HttpRequest.Util;
using LansaRen.PHPServerConn.HttpRequest.Notification;
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.Util;
using Cangkulan.Controller;
using System;
using System.Collections.Generic;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.Controller.Menu;
using SellaVan.Core.Util;
using SellaVan.PHPServerConn.Manager;
using LansaRen.Utility;
using LansaRen.Cangkulan.Controller.Multiplayer;
using CodeStage.AntiCheat.ObscuredTypes;
using LansaRen.Cangkulan.View;
using LansaRen.Core.Util;

namespace LansaRen.Cangkulan.Controller.HttpRequest
{
    /// <summary>
    /// Persists across scene loads and is reached through Instance; the scene and the UI buttons
    /// call its public methods to start a login, retry, go offline or set the player name.
    /// </summary>
    public class LoginManager : MonoBehaviour
	{
		/// <summary>
		/// Fresh-profile values: InitDummyProfile applies all three, while SetOfflineMode uses only
		/// the name and writes its own gem and level numbers.
		/// </summary>
		private const string _defaultPlayerName  = "Guest";
		private const int _defaultPlayerLevel    = 1;
		private const int _defaultPlayerGem      = 1;

        /// <summary>
        /// Set to true whenever a version request is sent and to false by SetOfflineMode;
        /// OnLevelWasLoaded opens the offline panel only while it is true.
        /// </summary>
        [SerializeField]
        private bool _isOnlineMode;
        [SerializeField]
        private GameObject _offlineModePanel;
        [SerializeField]
        private GameObject _setNamePanel;
        /// <summary>
        /// Many callbacks move the progress bar only while this panel is non-null and active in the
        /// hierarchy, so once it is hidden they skip the bar entirely.
        /// </summary>
        [SerializeField]
        private GameObject _loadingPanel;
        [SerializeField]
        private GameObject _setNameConfirmationPanel;
        [SerializeField]
        private GameObject _updateClientVersionPanel;
        [SerializeField]
        private GameObject _selectServerPanel;
        [SerializeField]
        private Canvas _canvas;

        [SerializeField]
        private FirstLoadingViewer _firstLoadingView;

		/// <summary>
		/// Each request object is created once in Awake and reused, with its completion and error
		/// delegates assigned there, so they can be sent again on retry.
		/// </summary>
		private LoginRequest _loginScript;
		private LoginAsGuestRequest _loginAsGuestScript;
		private RegisterDeviceRequest _registerDeviceScript;
		private DailyLoginRequest _dailyLoginRequest;
		private VersionRequest _versionRequest;
		private PushNotifRegRequest _pushNotifRegRequest;

        private bool _isInitializedFB;
		private bool _isLoginGuest;
		/// <summary>
		/// Stays true while a guest session is being upgraded to Facebook; failure handlers then
		/// return to the old session instead of the offline panel, and the Disconnected handler
		/// starts the Facebook login.
		/// </summary>
		private bool _isGuestToFacebookLogin;
		private bool _isGetDailyLoginReward;
        private bool _hasCheckVersion;
        private bool _isFirstRegDeviceToGCMServer;

        /// <summary>
        /// Set on the first actor update after connecting; CloseFirstLoadinPanel reads it to choose
        /// between the main menu and the login screen.
        /// </summary>
        private bool _isLoginSucces;
		/// <summary>
		/// Makes OnMyDataUpdate act only on the first actor update of each connection; a
		/// Disconnected state clears it.
		/// </summary>
		private bool _isConnected;
        /// <summary>
        /// Cleared at the start of each FacebookLogin so the failure branch of OnFacebookAuth runs
        /// at most once per attempt.
        /// </summary>
        private bool _isAuthAlreadyCalled;
		/// <summary>
		/// The DayCount from the most recent daily-login result that granted a reward.
		/// </summary>
		private int _indexReward;

        /// <summary>
        /// Decides which branch SendLoginRequest takes; it is set by FacebookLogin, LoginAsGuest,
        /// TryAgain, or restored from PlayerPrefs in Start.
        /// </summary>
        private LoginType _loginType;
        private NetworkController _networkControllerClient;
		private PHPServerManager _phpRewardManager;

        /// <summary>
        /// The integer values are what gets stored under the LoginType key and in MyData.LoginType,
        /// and both places cast back and forth using them.
        /// </summary>
        public enum LoginType { Facebook = 1, Guest = 2 };

		#region PROPERTY
        private static LoginManager _instance;
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static LoginManager Instance
		{
			get{ return _instance;}
		}

		/// <summary>
		/// Written by OnDailyLoginRequestComplete and writable from outside, so other code can
		/// clear the flag once the reward has been shown.
		/// </summary>
		public bool IsGetDailyLoginReward 
		{
			set
			{
				_isGetDailyLoginReward = value;
			}

			get
			{ 
				return _isGetDailyLoginReward;
			}
		}

		public int IndexReward
		{
			get{ return _indexReward;}
		}

		public bool IsConnected { get { return _isConnected; } }

		#endregion

		#region INIT
		/// <summary>
		/// Only the first LoginManager becomes Instance; a later one still survives scene loads and
		/// builds its own request objects.
		/// </summary>
		private void Awake()
		{
			// Check if instance already exists
			if (_instance == null)                
				// if not, set instance to this
				_instance = this;
			
			// Sets this to not be destroyed when reloading scene
			DontDestroyOnLoad(this);

			#region HTTP_REQUEST
			// The requests are built here so they exist before Start sends the version request and
			// before any of their callbacks can fire.
			InitLoginRequest ();

			InitLoginAsGuestRequest ();

			InitRegisterDeviceRequest ();

			_dailyLoginRequest = new DailyLoginRequest();
			_dailyLoginRequest.OnDailyLoginRequestComplete = OnDailyLoginRequestComplete;

			_versionRequest = new VersionRequest ();
			_versionRequest.OnVersionRequestComplete = OnVersionRequestComplete;
			_versionRequest.OnRequestErrorEvent = OnFailedRequest;

			_pushNotifRegRequest = new PushNotifRegRequest ();
			_pushNotifRegRequest.OnNotifRegRequestComplete = OnNotifRegRequestComplete;
            _pushNotifRegRequest.OnRequestErrorEvent = OnFailedRequest;
			#endregion
		}

		private void Start()
        {
            // NetworkController.Instance must already exist, because both of its events are
            // subscribed to right away and OnDisable unsubscribes from them.
            _networkControllerClient = NetworkController.Instance;

			_networkControllerClient.OnMyActorUpdated += OnMyDataUpdate;
			_networkControllerClient.OnStateChanged += OnStateChanged;

            #region FACEBOOK

            // These handlers are added before the version response arrives, because only that
            // response leads to InitFacebook and the callbacks that follow it.
            SA_Singleton<SPFacebook>.Instance.OnInitCompleteAction += OnFacebookInit;
			SA_Singleton<SPFacebook>.Instance.OnAuthCompleteAction += OnFacebookAuth;
			SA_Singleton<SPFacebook>.Instance.OnUserDataRequestCompleteAction += OnFacebookUserDataRequestComplete;

            #endregion

            #region ANALYTICS
            CangkulanAnalytics.Init ();
			/// check if first time open app
			if(!PlayerPrefs.HasKey("FirstTimeOpen"))
			{
				CangkulanAnalytics.SendFirstTimeOpenAnalytics();
                PlayerPrefs.SetInt("FirstTimeOpen", 1);
                PlayerPrefs.Save();
            }
            #endregion

            // Restores a login saved by StartGame or SetOfflineMode; OnFacebookInit later branches
            // on MyData.HasLogin and LoginType.
            if (PlayerPrefs.HasKey("HasLogin")) 
			{
				Debug.Log ("start already login");
				MyData.Instance.HasLogin = true;
				MyData.Instance.LoginType = PlayerPrefs.GetInt ("LoginType");
                _loginType = (LoginType)MyData.Instance.LoginType;
			}

            if(BGMManager.Instance != null)
            {
                BGMManager.Instance.PlaySound(BGM.Title);
            }

            // HandleNotification only logs, so a received notification has no other effect in this
            // class.
            OneSignal.Init("ONESIGNAL_APP_ID", "GOOGLE_PROJECT_NUMBER", HandleNotification);

            // This request starts the whole chain: OnVersionRequestComplete calls InitFacebook,
            // and the rest follows from the callbacks.
            _versionRequest.SendRequest ();
            _isOnlineMode = true;
        }

		private void OnDisable()
		{
			// Only the network events are removed here; the Facebook and reward-manager
			// subscriptions stay in place.
			_networkControllerClient.OnStateChanged -= OnStateChanged;
			_networkControllerClient.OnMyActorUpdated -= OnMyDataUpdate;
		}

        /// <summary>
        /// Points both the game-server connection and the HTTP server URL (port 81 plus a fixed
        /// path) at the same host, then restarts the chain from the version check.
        /// </summary>
        public void SetServer(string ip)
        {
            Debug.Log("set server : " + ip);

            _selectServerPanel.SetActive(false);

            _networkControllerClient.IPAddress = ip;
            LansaRen.Core.Util.SingletonX<ServerSetting>.Instance.serverUrl = "http://" + ip + ":81/Cangkulan/index.php";

            Debug.Log("send version request");
            _versionRequest.SendRequest();
            _isOnlineMode = true;
        }
		#endregion
		
		#region FACEBOOK
		/// <summary>
		/// When Facebook is already initialised, OnFacebookInit is called directly so the chain
		/// continues in both cases.
		/// </summary>
		private void InitFacebook ()
		{
			if(!SA_Singleton<SPFacebook>.Instance.IsInited)
			{
                Debug.Log ("initing facebook...");
				SA_Singleton<SPFacebook>.instance.Init();
			}
			else
			{
				OnFacebookInit();
			}
		}

		/// <summary>
		/// Decides the next step. If Facebook is not logged in, a saved Facebook login opens the
		/// offline panel, a saved guest login goes to device registration, and with no saved login
		/// the bar finishes. If Facebook is logged in, a saved Facebook login loads user data, a
		/// guest login registers the device, an unknown type shows a warning, and with no saved
		/// login the bar finishes.
		/// </summary>
		private void OnFacebookInit()
		{
			Debug.Log("init done, active analytics");
            SPFacebookAnalytics.ActivateApp();
			
			if(!SA_Singleton<SPFacebook>.Instance.IsLoggedIn)
			{
				Debug.Log("has not init yet");

                LoadingNotificationManager.Instance.CloseNotification();
				if(MyData.Instance.HasLogin)
				{
					if(MyData.Instance.LoginType == (int)LoginType.Facebook)
					{
						Debug.Log("go offline mode");
						_offlineModePanel.SetActive(true);

                        if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
                        {
                            _firstLoadingView.UpdateProgressBar (1f);
                        }
                    }
                    else
					{
						Debug.Log("check login guest");
                        if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
                        {
                            _firstLoadingView.UpdateProgressBar(0.5f);
                        }

                        CheckRegisterDevice();
                    }
				}
				else
				{
                    if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
                    {
                        _firstLoadingView.UpdateProgressBar (1f);
                    }
				}
			}
			else
			{
				Debug.Log("already inity");
				_isInitializedFB = true;

				// This checks the PlayerPrefs key, while the branch above checks MyData.HasLogin;
				// Start sets MyData.HasLogin from this same key.
				if(PlayerPrefs.HasKey("HasLogin"))
				{
                    if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
                    {
                        _firstLoadingView.UpdateProgressBar (0.3f);
                    }

					if(MyData.Instance.LoginType == (int)LoginType.Facebook)
					{
						Debug.Log("player has login as facebook");
						Debug.Log("loading data user");
						
						SA_Singleton<SPFacebook>.Instance.LoadUserData();
					}
					else if(MyData.Instance.LoginType == (int)LoginType.Guest)
					{
						CheckRegisterDevice();
					}
					else
					{
                        if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
                        {
                            _firstLoadingView.UpdateProgressBar(1f);

                            // The warning shows only when the loading panel is active; otherwise
                            // an unknown login type does nothing here.
                            WarningNotificationManager.Instance.ShowNotification ("Login Type tidak terdefinisi");
                        }
                    }
				}
				else
				{
					Debug.Log("player never login");
                    if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
                    {
                        _firstLoadingView.UpdateProgressBar(1f);
                    }
				}
			}
		}

		/// <summary>
		/// When a Facebook session already exists, the login dialog is skipped and user data is
		/// loaded. Otherwise Login asks for the listed permissions, and OnFacebookAuth loads the
		/// data if it succeeds.
		/// </summary>
		public void FacebookLogin()
		{
			_loginType = LoginType.Facebook;
			
			Debug.Log("logining facebook, status login : " + SA_Singleton<SPFacebook>.Instance.IsLoggedIn);
            LoadingNotificationManager.Instance.ShowNotification ("Menunggu respon server...");

            _isAuthAlreadyCalled = false;
            if (SA_Singleton<SPFacebook>.Instance.IsLoggedIn)
			{
				Debug.Log("load data");
				SA_Singleton<SPFacebook>.Instance.LoadUserData();
			}
			else
			{
				Debug.Log("go login facebook");
                SA_Singleton<SPFacebook>.instance.Login("email,public_profile,user_friends");
			}
		}

		/// <summary>
		/// The guest connection must be dropped first; OnStateChanged sees Disconnected with this
		/// flag set and calls FacebookLogin. If the client is already disconnected or
		/// disconnecting, FacebookLogin runs here instead.
		/// </summary>
		public void GuestToFacebookLogin()
        {
            Debug.Log("GuestToFacebookLogin");
			_isGuestToFacebookLogin = true;

			if(_networkControllerClient.State != NetworkController.NetworkState.Disconnected &&  _networkControllerClient.State != NetworkController.NetworkState.Disconnecting)
			{
                Debug.Log("send disconnect");
				_networkControllerClient.Disconnect();
            }
			else
			{
                Debug.Log("already disconnected. skip disconnect");
                FacebookLogin();
            }
		}

        private void OnFacebookAuth(FB_APIResult res)
        {
            Debug.Log("on facebook auth isSucces : " + res.IsSucceeded + ", responce : " + res.Responce + ", error : " + res.Error + ", login status : " + SA_Singleton<SPFacebook>.Instance.IsLoggedIn);
            // Success requires both a successful result and a logged-in SDK state; anything else
            // goes to the failure branch.
            if (res.IsSucceeded && SA_Singleton<SPFacebook>.Instance.IsLoggedIn)
            {
                Debug.Log("auth success ");
                SA_Singleton<SPFacebook>.instance.LoadUserData();
            }
            else
            {
                Debug.LogError("auth fail : " + res.Error + ", _isAuthAlreadyCalled : " + _isAuthAlreadyCalled);
                // On failure during an upgrade, the error is shown and InitRewardSystem is called,
                // which reconnects the old session through OnInitSuccess and
                // ConnectCurrentSession. A returning player without an upgrade gets the offline
                // panel. A first-time player only sees the error and stays on the login screen.
                if (!_isAuthAlreadyCalled)
                {
                    _isAuthAlreadyCalled = true;
                    LoadingNotificationManager.Instance.CloseNotification();
                    if (MyData.Instance.HasLogin)
                    {
                        if (_isGuestToFacebookLogin)
                        {
                            _isGuestToFacebookLogin = false;

                            if (!string.IsNullOrEmpty(res.Error))
                            {
                                WarningNotificationManager.Instance.ShowNotification(res.Error);
                            }

                            InitRewardSystem();
                        }
                        else
                        {
                            OpenOfflineModePanel();
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(res.Error))
                        {						
                            WarningNotificationManager.Instance.ShowNotification(res.Error);
                        }
                    }
                    if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
                    {
                        _firstLoadingView.UpdateProgressBar(1f);
                    }
                }
            }
        }

        /// <summary>
        /// On success, device registration starts right away; the profile image, if not cached,
        /// loads in parallel and OnProfileImageLoaded stores it whenever it arrives.
        /// </summary>
        private void OnFacebookUserDataRequestComplete(FB_APIResult res)
		{
            Debug.Log("on load user data isSucces : " + res.IsSucceeded + ", responce : " + res.Responce + ", error : " + res.Error + ", login status : " + SA_Singleton<SPFacebook>.Instance.IsLoggedIn);
            if(res.IsSucceeded)
			{		
				Debug.Log("data sucess loaded");

                Debug.Log("load profile picture, PP : " + SA_Singleton<SPFacebook>.Instance.userInfo.GetProfileImage(FacebookProfileImageSize.large));
				// The handler is subscribed before the cache check so that an image loaded by
				// LoadProfileImage is still caught; the handler removes itself when it runs.
				SA_Singleton<SPFacebook>.Instance.userInfo.OnProfileImageLoaded += OnProfileImageLoaded;

				if(SA_Singleton<SPFacebook>.Instance.userInfo.GetProfileImage(FacebookProfileImageSize.large) == null)
				{
					SA_Singleton<SPFacebook>.Instance.userInfo.LoadProfileImage(FacebookProfileImageSize.large);

                    CheckRegisterDevice();

                }
				else
				{
					OnProfileImageLoaded(SA_Singleton<SPFacebook>.Instance.userInfo);
					CheckRegisterDevice();
				}
			}
			else
			{
				Debug.LogError("data failed loaded");

                LoadingNotificationManager.Instance.CloseNotification();
                // This failure path matches the one in OnFacebookAuth, but it runs on every
                // failure because it is not guarded by _isAuthAlreadyCalled.
                if (MyData.Instance.HasLogin)
				{
                    if (_isGuestToFacebookLogin)
                    {
                        _isGuestToFacebookLogin = false;
                        
						if(!string.IsNullOrEmpty(res.Error))
						{
							WarningNotificationManager.Instance.ShowNotification(res.Error);
						}

                        InitRewardSystem();
                    }
                    else
                    {
                        OpenOfflineModePanel();
                    }
				}
				else
				{
					if(!string.IsNullOrEmpty(res.Error))
					{						
						WarningNotificationManager.Instance.ShowNotification(res.Error);
					}
				}

                if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
                {
                    _firstLoadingView.UpdateProgressBar (1f);
                }
            }
		}
			
		private void OnProfileImageLoaded(FacebookUserInfo info)
		{
            // Unsubscribing first makes each subscription trigger this handler only once,
            // including the direct call from OnFacebookUserDataRequestComplete.
            SA_Singleton<SPFacebook>.Instance.userInfo.OnProfileImageLoaded -= OnProfileImageLoaded;

            Debug.Log ("succes load image");
			Texture2D image = SA_Singleton<SPFacebook>.Instance.userInfo.GetProfileImage(FacebookProfileImageSize.large);
			
			if(image != null)
			{
				MyData.Instance.ProfilePicture = image;
				SaveProfilePicture();
			}
			else
			{
				Debug.LogError("profile picture null");
			}
		}

		/// <summary>
		/// Requires MyData.Instance.ProfilePicture to be non-null. The width and height are saved
		/// because LoadProfilePicture must create a texture of the same size before filling it.
		/// </summary>
		public void SaveProfilePicture()
		{		
			ImageIO.SaveTexture2D ("ProfilePicture", MyData.Instance.ProfilePicture);
			PlayerPrefs.SetInt ("WidthProfilePicture", MyData.Instance.ProfilePicture.width);
			PlayerPrefs.SetInt ("HeightProfilePicture", MyData.Instance.ProfilePicture.height);

			PlayerPrefs.Save ();

			Debug.Log("save pp succes width : " + MyData.Instance.ProfilePicture.width + ", height : " + MyData.Instance.ProfilePicture.height+ ", format : " + MyData.Instance.ProfilePicture.format);
		}

		/// <summary>
		/// Builds an RGB24 texture with no mipmaps at the saved size and passes it to
		/// ImageIO.LoadTexture2D. If either size key is missing, the current ProfilePicture is left
		/// unchanged.
		/// </summary>
		public void LoadProfilePicture()
		{
			if(PlayerPrefs.HasKey("WidthProfilePicture") && PlayerPrefs.HasKey ("HeightProfilePicture"))
			{
				int width = PlayerPrefs.GetInt("WidthProfilePicture");
				int height = PlayerPrefs.GetInt("HeightProfilePicture");

				Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
				MyData.Instance.ProfilePicture = ImageIO.LoadTexture2D("ProfilePicture", tex);
				Debug.Log("load pp success width : " + MyData.Instance.ProfilePicture.width + ", height : " + MyData.Instance.ProfilePicture.height);
			}
			else
			{
				Debug.LogError("load pp failed");
			}
		}
		#endregion

		#region GAME_SERVER_LOGIN
		private void InitLoginRequest()
		{
			_loginScript = new LoginRequest ();
			_loginScript.OnLoginRequestComplete = OnCompleteLogin;
			_loginScript.OnRequestErrorEvent = OnFailedRequest;
		}

		/// <summary>
		/// Handles the Facebook login response (guest logins go to OnLoginAsGuestComplete). If no
		/// SendNotifStatus has been stored, OnNotifRegRequestComplete stores 1 and sends the daily
		/// login; otherwise the stored value is restored to the slider first. Either way, exactly
		/// one daily-login request follows.
		/// </summary>
		private void OnCompleteLogin(string sessionId, DateTime sessionExpiredTime)
		{
			Debug.Log ("Login Complete");
            Debug.Log ("session id received");

            MyData.Instance.SessionId = sessionId;


            if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
            {
                _firstLoadingView.UpdateProgressBar(0.9f);
            }

			if (!PlayerPrefs.HasKey ("SendNotifStatus")) 
			{
                Debug.Log("send push notif init");
				OnNotifRegRequestComplete ();
			}
			else
			{
                Debug.Log("has send reg device to php server");
                float notificationStatus = PlayerPrefs.GetFloat("SendNotifStatus");
                SettingManager.Instance.NotificationSlider.value = notificationStatus;

                _dailyLoginRequest.SendRequest();
            }
		}

		/// <summary>
		/// Shared error handler for the version, login, guest-login, device-registration and
		/// push-registration requests. During an upgrade, it shows the code and reconnects the
		/// existing session directly. A returning player gets the offline panel, and a new player
		/// gets only the code.
		/// </summary>
		private void OnFailedRequest (int errorCode)
		{
            LoadingNotificationManager.Instance.CloseNotification ();

			if (MyData.Instance.HasLogin) 
			{				
				if(_isGuestToFacebookLogin)
				{
					_isGuestToFacebookLogin = false;

					WarningNotificationManager.Instance.ShowNotification (errorCode.ToString());
					ConnectCurrentSession ();
				}
				else
				{
					OpenOfflineModePanel ();
				}
			}
			else
			{
				WarningNotificationManager.Instance.ShowNotification (errorCode.ToString());
			}

			if(_loadingPanel != null && _loadingPanel.activeInHierarchy)
			{
				_firstLoadingView.UpdateProgressBar(1f);
			}
		}

		/// <summary>
		/// Has four cases. With a saved name, a Facebook login sends the token and name, and a
		/// guest login sends the stored guest key or an empty string. Without a saved name, a
		/// Facebook login opens the set-name panel and resumes in SetNameConfirmationDone, and a
		/// guest login sends an empty key.
		/// </summary>
		private void SendLoginRequest()
		{			
			if (PlayerPrefs.HasKey("Name")) 
			{
                if (_loginType == LoginType.Facebook)
				{
                    Debug.Log("send login request facebook already set name");

                    string playerName = PlayerPrefs.GetString("Name");
					_loginScript.SendRequestFacebook(SA_Singleton<SPFacebook>.Instance.AccessToken, playerName);
				}
				else
				{
                    Debug.Log("send login request guest already set name");

                    string sessionKeyGuestMode;
                    // ObscuredPrefs is the anti-cheat preference store; this key is written by
                    // OnLoginAsGuestComplete after each successful guest login.
                    if (ObscuredPrefs.HasKey("SessionGuestModeId")) 
					{
						MyData.Instance.SessionKeyGuestMode = ObscuredPrefs.GetString ("SessionGuestModeId");
                        sessionKeyGuestMode = MyData.Instance.SessionKeyGuestMode;
					}
					else
					{
                        sessionKeyGuestMode = string.Empty;
                    }

                    Debug.Log("send login guest, has session key : " + !string.IsNullOrEmpty(sessionKeyGuestMode));
                    _loginAsGuestScript.SendRequest(sessionKeyGuestMode);
				}
			} 
			else
			{
                if (_loginType == LoginType.Facebook)
                {
                    Debug.Log("send login request facebook not set name");

                    LoadingNotificationManager.Instance.CloseNotification();
                    _setNamePanel.SetActive(true);

                    CangkulanAnalytics.SendCurrentScreenAnalytics("InputNameScreen");
                }
                else
                {
                    Debug.Log("send login request guest not set name");
                    // A guest without a saved Name always sends an empty key here, even if a guest
                    // key was stored earlier.
                    _loginAsGuestScript.SendRequest(string.Empty);
                }
            }
		}
			
		/// <summary>
		/// The first actor update after a connection counts as a successful login. It acts only in
		/// scenes 0 to 2: if the loading panel is showing, the bar finishes and
		/// CloseFirstLoadinPanel later opens the main menu; otherwise StartGame runs, unless the
		/// game manager is rejoining.
		/// </summary>
		private void OnMyDataUpdate(ActorProperties myData)
		{
			Debug.LogFormat ("on my data update : {0}, is connected : {1}", myData.ActorName, _isConnected);

			if (!_isConnected) 
			{
				_isLoginSucces = true;
				_isConnected = true;

				if (Application.loadedLevel == 1 || Application.loadedLevel == 0 || Application.loadedLevel == 2) 
				{
					if (_loadingPanel != null && _loadingPanel.activeInHierarchy) 
					{
						_firstLoadingView.UpdateProgressBar (1f);
					} else if (!Multiplayer.GameManager.IsRejoin) {
						StartGame ();
					}
				}
            }
		}

        /// <summary>
        /// Public counterpart of OnFailedRequest that takes a message instead of a code; in the
        /// branch with no saved login, an empty message shows nothing.
        /// </summary>
        public void OnErrorPopup(string error)
        {
            Debug.LogError("on error popup : " + error);
            LoadingNotificationManager.Instance.CloseNotification ();

            if (MyData.Instance.HasLogin)
            {
                if (_isGuestToFacebookLogin)
                {
                    _isGuestToFacebookLogin = false;

                    WarningNotificationManager.Instance.ShowNotification(error);
                    ConnectCurrentSession();
                }
                else
                {
                    OpenOfflineModePanel();
                }
            }
            else
            {
                if(!string.IsNullOrEmpty(error))
                {						
                    WarningNotificationManager.Instance.ShowNotification(error);
                }
            }

            if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
            {
                _firstLoadingView.UpdateProgressBar (1f);
            }
        }

        /// <summary>
        /// Only Disconnected is handled. Outside scenes 2 and 3 (the single- and multiplayer
        /// screens, by the analytics names below), the bar finishes and, unless the game is
        /// rejoining, either the offline panel opens or, during an upgrade, the Facebook login
        /// continues.
        /// </summary>
        private void OnStateChanged(NetworkController.NetworkState state)
		{			
			switch (state) 
			{
                case NetworkController.NetworkState.Disconnected:
					
					Debug.Log ("disconnected");

					_isConnected = false;
					if (Application.loadedLevel != 2 && Application.loadedLevel != 3) 
					{                        
						if ((_loadingPanel != null) && _loadingPanel.activeInHierarchy) 
						{
							Debug.Log ("gagal login first loading");
							_firstLoadingView.UpdateProgressBar (1f);
						} 

						if (!Multiplayer.GameManager.IsRejoin)
						{
							if (!_isGuestToFacebookLogin) 
							{
                                LoadingNotificationManager.Instance.CloseNotification();
								OpenOfflineModePanel ();
							} 
							else
							{
								FacebookLogin ();
							}
						}
					}
					break;
			}
		}
		#endregion

		#region DAILY_LOGIN
		/// <summary>
		/// A reward is granted when no date is stored or the stored date differs from today's. A
		/// second login on the same day finds equal strings and clears the flag, while the first
		/// login on a new day stores the new date. Every successful result then calls
		/// InitRewardSystem, which leads to the server connection.
		/// </summary>
		private void OnDailyLoginRequestComplete(DailyLoginActionResult result)
		{
			Debug.Log ("OnDailyLoginRequestComplete");

			if (result.IsSuccess) 
			{
				// The date comes from the local clock as day/month/year text, so only the calendar
				// day decides eligibility, not the elapsed hours.
				string currentDate = DateTime.Now.ToString ("dd/MM/yyyy");
				
				if (!PlayerPrefs.HasKey ("DateLogin")) 
				{
					Debug.Log ("get reward first login");
					_isGetDailyLoginReward = true;
					_indexReward = result.DayCount;

					PlayerPrefs.SetString ("DateLogin", currentDate);
					PlayerPrefs.Save ();
				}
				else
				{
					string lastDate = PlayerPrefs.GetString("DateLogin");
					Debug.Log("current Date : " + currentDate + ", prev date : " + lastDate);
					if(currentDate != lastDate)
					{
						Debug.Log("get reward next login");
						_isGetDailyLoginReward = true;
						_indexReward = result.DayCount;

						PlayerPrefs.SetString("DateLogin", currentDate);
						PlayerPrefs.Save();
					}
					else
					{
						Debug.Log("not get reward next login");
						_isGetDailyLoginReward = false;
					}
				}

				InitRewardSystem();
			}
			else 
			{		
				// A failed daily login stops the chain here; no connection is attempted and the
				// offline panel opens.
				Debug.LogError ("daily login error : " + result.ErrorCode);
				if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
				{
					_firstLoadingView.UpdateProgressBar(1f);
                }

                OpenOfflineModePanel ();
            }
		}
		#endregion

		#region RECONNECTION
		/// <summary>
		/// On a first login or an upgrade, HasLogin and LoginType are saved so the next launch
		/// restores them, and analytics are sent before loading the main menu. A returning player
		/// either waits for the loading panel to close or goes straight to the main menu.
		/// </summary>
		private void StartGame()
		{
            Debug.Log("start game");
            if (!MyData.Instance.HasLogin || _isGuestToFacebookLogin)
            {
                _isGuestToFacebookLogin = false;
                MyData.Instance.LoginType = (int)_loginType;

                PlayerPrefs.SetInt("HasLogin", 1);
                PlayerPrefs.SetInt("LoginType", MyData.Instance.LoginType);
                PlayerPrefs.Save();
                MyData.Instance.HasLogin = true;

                SendLoginTypeAnalytics();

                Application.LoadLevel("MainMenu");
			}
            else if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
            {
                _firstLoadingView.UpdateProgressBar(1f);
            }
            else 
			{
				Application.LoadLevel("MainMenu");
			}
		}

		/// <summary>
		/// Uses the session id stored by the last login response; success is reported through
		/// OnMyActorUpdated, which reaches OnMyDataUpdate.
		/// </summary>
		public void ConnectCurrentSession()
        {
            Debug.Log("connecting current session");
            _networkControllerClient.Connect (MyData.Instance.SessionId);
		}
		#endregion

		#region SCORE_POINT_ENERGY_WIN_REWARD
		/// <summary>
		/// The manager and its events are fetched and subscribed only on the first call, guarded by
		/// the null check, so repeat calls do not add duplicate handlers. If it is already
		/// initialised, OnInitSuccess is called directly to connect.
		/// </summary>
		public void InitRewardSystem()
		{			
			if (_phpRewardManager == null) 
			{				
				_phpRewardManager = SellaVan.Core.Util.SingletonX<PHPServerManager>.Instance;
				_phpRewardManager.OnInitSuccess += OnInitSuccess;
				_phpRewardManager.OnInitFailed += OnInitFailed;
            }

            LoadingNotificationManager.Instance.ShowNotification ("Menunggu respon server...");

            if (!_phpRewardManager.IsInitialized) 
			{				
				_phpRewardManager.Init ();	
			} 
			else
			{
				OnInitSuccess ();
            }
		}
			
		private void OnInitSuccess ()
		{
			Debug.Log ("Init Reward System Success");
			ConnectCurrentSession ();
		}

		/// <summary>
		/// Shows both the manager's error code and the server's code and closes the waiting notice;
		/// the progress bar and the offline panel are left unchanged.
		/// </summary>
		private void OnInitFailed (PHPServerManager.ErrorCode errorCode, int serverErrorCode)
		{					
			WarningNotificationManager.Instance.ShowNotification (String.Format("Error : {0}, {1}", errorCode, serverErrorCode));
            LoadingNotificationManager.Instance.CloseNotification ();
        }	
		#endregion

		#region GUEST_LOGIN
		/// <summary>
		/// The login type is set before device registration so that SendLoginRequest later takes a
		/// guest branch.
		/// </summary>
		public void LoginAsGuest()
		{            
            Debug.Log("login as guest");
			_loginType = LoginType.Guest;
            LoadingNotificationManager.Instance.ShowNotification ("Menunggu respon server...");

            CheckRegisterDevice ();
        }

		private void InitLoginAsGuestRequest()
		{
			_loginAsGuestScript = new LoginAsGuestRequest ();

			_loginAsGuestScript.OnLoginAsGuestRequestComplete = OnLoginAsGuestComplete;
			_loginAsGuestScript.OnRequestErrorEvent = OnFailedRequest;
		}

		/// <summary>
		/// Stores the returned guest key for the next guest login and records the session id. The
		/// daily-login request goes out directly, skipping the notification-status step that the
		/// Facebook path takes.
		/// </summary>
		private void OnLoginAsGuestComplete(string sessionId, string sessionKey, DateTime sessionExpiredTime)
		{
			Debug.Log ("on complete guest login");

			_isLoginGuest = true;

			ObscuredPrefs.SetString ("SessionGuestModeId", sessionKey);
			ObscuredPrefs.Save ();

			if (_loadingPanel != null && _loadingPanel.activeInHierarchy)
			{
				_firstLoadingView.UpdateProgressBar(0.8f);
            }

			MyData.Instance.SessionId = sessionId;
            Debug.Log("send daily login request as guest");
            _dailyLoginRequest.SendRequest ();
		}
		#endregion

		#region REGISTER_DEVICE
		private void InitRegisterDeviceRequest()
		{
			_registerDeviceScript = new RegisterDeviceRequest ();
			_registerDeviceScript.OnRegDeviceRequestComplete = OnCompleteRegDevice;
			_registerDeviceScript.OnRequestErrorEvent = OnFailedRequest;
		}

		/// <summary>
		/// The code saved is the static RegisterBaseRequest.RegCode, which is also what gets
		/// logged; the request then moves on to SendLoginRequest.
		/// </summary>
		private void OnCompleteRegDevice(string regCode)
		{
            Debug.Log ("register device complete, reg code : " + RegisterBaseRequest.RegCode);
			if(_loadingPanel != null && _loadingPanel.activeInHierarchy)
			{
				_firstLoadingView.UpdateProgressBar(0.7f);
            }

			SaveDeviceRegistration ();
			SendLoginRequest ();
		}

		/// <summary>
		/// Sends the registration request every time it is called; no stored RegCode is checked
		/// before sending.
		/// </summary>
		private void CheckRegisterDevice()
		{
			if(_loadingPanel != null && _loadingPanel.activeInHierarchy)
			{
				_firstLoadingView.UpdateProgressBar(0.6f);
            }

            Debug.Log ("device has not registered yet, sending request... ");
			_registerDeviceScript.SendRequest ();
		}

		private void SaveDeviceRegistration()
		{
            PlayerPrefs.SetString("RegCode", RegisterBaseRequest.RegCode);
            PlayerPrefs.Save ();
		}
		#endregion

        #region CHECK_VERSION
        /// <summary>
        /// Any server version other than 1 opens the update panel and sets the bar to 1 without
        /// checking the loading panel; a matching version continues to InitFacebook.
        /// </summary>
        private void OnVersionRequestComplete(int serverVersion)
        {
            Debug.Log ("OnVersionRequestComplete : " + serverVersion);
            _hasCheckVersion = true;
            if (serverVersion != 1)
            {				
                Debug.LogError("version need to updated");
                _firstLoadingView.UpdateProgressBar(1f);
                _updateClientVersionPanel.SetActive(true);
			} 
            else 
			{
				if(_loadingPanel != null && _loadingPanel.activeInHierarchy)
				{
					_firstLoadingView.UpdateProgressBar(0.1f);
				}
                InitFacebook();
            }
        }        

		/// <summary>
		/// Opens the store page for the app and quits right away, so the player must relaunch after
		/// updating.
		/// </summary>
		public void UpdateClient()
		{
			Debug.Log ("update client");
			Application.OpenURL("market://details?id=com.example.cangkulanmania");
			Application.Quit();
		}

		public void CancelUpdate()
		{
			Debug.Log ("cancel update");
			Application.Quit();
		}
		#endregion

		#region PUSH_NOTIF
		/// <summary>
		/// On success, the registration id is stored under HasRegDeviceGCM and sent to the server,
		/// whose completion runs OnNotifRegRequestComplete; on failure, the bar finishes and the
		/// offline panel opens.
		/// </summary>
		private void OnRegDeviceGCMCompleted(GP_GCM_RegistrationResult result)
		{
            Debug.Log("OnRegDeviceGCMCompleted");

			if(result.isSuccess)
			{
				Debug.Log("OnRegDeviceGCMCompleted " + result.RegistrationDeviceId);
				PlayerPrefs.SetString("HasRegDeviceGCM", result.RegistrationDeviceId);
				PlayerPrefs.Save();

				Debug.Log("send push notif reg");
				_pushNotifRegRequest.SendRequest(result.RegistrationDeviceId);
			}
			else
			{
				Debug.LogError("reg device gcm fail ");

				if(_loadingPanel != null && _loadingPanel.activeInHierarchy)
				{
					_firstLoadingView.UpdateProgressBar(1f);
				}

				OpenOfflineModePanel();
			}
		}

		/// <summary>
		/// The token-based counterpart of OnRegDeviceGCMCompleted: it uses the same PlayerPrefs key
		/// and the same request, and treats an empty token as a failure.
		/// </summary>
		public void OnDeviceTockeReceivedAction(IOSNotificationDeviceToken token)
		{
			Debug.Log("OnDeviceTockeReceivedAction");

			if(!string.IsNullOrEmpty(token.tokenString))
			{
				Debug.Log("OnDeviceTockeReceivedAction " + token.tokenString);

				PlayerPrefs.SetString("HasRegDeviceGCM", token.tokenString);
				PlayerPrefs.Save();

                Debug.Log("send push notif reg");
                _pushNotifRegRequest.SendRequest(token.tokenString);
            }
            else 
			{
				Debug.LogError("reg device gcm fail ");

				if(_loadingPanel != null && _loadingPanel.activeInHierarchy)
				{
					_firstLoadingView.UpdateProgressBar(1f);
				}

                OpenOfflineModePanel();
            }
        }     
			
		/// <summary>
		/// Stores a notification status of 1 as a float because it feeds a slider value; its
		/// presence later tells OnCompleteLogin to skip this step. It ends by sending the
		/// daily-login request.
		/// </summary>
		private void OnNotifRegRequestComplete()
		{
            Debug.Log ("OnNotifRegRequestComplete");

			float notificationStatus = 1;
			PlayerPrefs.SetFloat ("SendNotifStatus", notificationStatus);
			PlayerPrefs.Save ();

            SettingManager.Instance.NotificationSlider.value = notificationStatus;

            _dailyLoginRequest.SendRequest();
		}

		private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
		{
			Debug.Log("HandleNotification");
		}
		#endregion

		#region SET_NAME
		private void InitDummyProfile()
		{
			MyData.Instance.Name = _defaultPlayerName;
			MyData.Instance.Level = _defaultPlayerLevel;
			MyData.Instance.Gem = _defaultPlayerGem;
		}

		/// <summary>
		/// If a connection has already produced actor data, the main menu loads; otherwise the
		/// loading panel is hidden so the login screen underneath is shown.
		/// </summary>
		public void CloseFirstLoadinPanel()
		{
            Debug.Log("close first loading");
            CangkulanAnalytics.SendCurrentScreenAnalytics("LoadingScreen");

            if (_isLoginSucces)
			{
                Application.LoadLevel ("MainMenu");
			}
			else
			{                
				CangkulanAnalytics.SendCurrentScreenAnalytics ("LoginScreen");
                _loadingPanel.SetActive(false);
			}
		}

		/// <summary>
		/// The entered text is held on MyData only; nothing is saved until the player confirms.
		/// </summary>
		public void SetNameDone(InputField nameField)
		{
            Debug.Log("set name done");
            MyData.Instance.name = nameField.text;

			_setNameConfirmationPanel.SetActive (true);           
		}

		/// <summary>
		/// Saving Name makes later calls to SendLoginRequest take the saved-name branch. The
		/// Facebook login is sent here directly, and its response is handled by OnCompleteLogin.
		/// </summary>
		public void SetNameConfirmationDone()
		{
            Debug.Log("set name confirmation done");
            PlayerPrefs.SetString ("Name", MyData.Instance.name);
			PlayerPrefs.Save ();
			
			_setNameConfirmationPanel.SetActive (false);
			_setNamePanel.SetActive (false);

            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
            _loginScript.SendRequestFacebook (SA_Singleton<SPFacebook>.Instance.AccessToken, MyData.Instance.name); 
		}

		public void SetNameConfirmationCancel()
		{
            Debug.Log("set name confirmation cancel");
            _setNameConfirmationPanel.SetActive (false);
		}
        #endregion

        #region OFFLINE_MODE   
        /// <summary>
        /// With a saved login, stats are restored from PlayerPrefs, and missing keys fall back to
        /// the PlayerPrefs defaults of 0 or empty. A Facebook login also reloads the stored
        /// picture. Without a saved login, a fresh profile is saved as a guest so the next launch
        /// restores it. _isOnlineMode is then cleared so OnLevelWasLoaded does not reopen this
        /// panel.
        /// </summary>
        public void SetOfflineMode()
		{			
			if (MyData.Instance.HasLogin)
			{
				Debug.Log ("go offline, use old data");
				MyData.Instance.Name = PlayerPrefs.GetString ("Name");

				MyData.Instance.Gem = PlayerPrefs.GetInt ("Gem");
				MyData.Instance.Level = PlayerPrefs.GetInt ("Level");
				MyData.Instance.Win = PlayerPrefs.GetInt ("Win");
                MyData.Instance.Exp = PlayerPrefs.GetInt("Exp");
                MyData.Instance.WinRate = PlayerPrefs.GetFloat ("WinRate");

                if (MyData.Instance.LoginType == (int)LoginType.Facebook)
				{
					LoadProfilePicture();
				}
			} 
			else
			{
                Debug.Log("go offline, set new dat");
				MyData.Instance.Name = _defaultPlayerName;
				MyData.Instance.Gem = 0;
				MyData.Instance.Level = 1;
                MyData.Instance.Win = 0;
                MyData.Instance.Exp = 0;
                MyData.Instance.TotalMatch = 0;

                MyData.Instance.HasLogin = true;
                MyData.Instance.SaveData();

                PlayerPrefs.SetInt("HasLogin", 1);
                PlayerPrefs.SetInt("LoginType", (int)LoginType.Guest);
                PlayerPrefs.Save();
            }

			_isOnlineMode = false;
			_offlineModePanel.SetActive (false);
			Application.LoadLevel ("MainMenu");
		}

        /// <summary>
        /// Restarts the chain from the version check, reusing the login type stored on MyData.
        /// </summary>
        public void TryAgain()
        {
            Debug.Log("Try Again");
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
            _offlineModePanel.SetActive(false);
            _isOnlineMode = true;

            _loginType = (LoginType)MyData.Instance.LoginType;

            Debug.Log("send version request");
            _versionRequest.SendRequest();
        }

        public void OpenOfflineModePanel()
        {
            Debug.Log("open offline mode panel");

            _offlineModePanel.SetActive (true);
        }
        #endregion

        #region ANALYTICS
        /// <summary>
        /// Picks a single analytics event: the guest-to-Facebook event while the upgrade flag is
        /// set, and otherwise the event for the stored login type.
        /// </summary>
        private void SendLoginTypeAnalytics()
        {
            if (!_isGuestToFacebookLogin)
            {
                if(MyData.Instance.LoginType == (int)LoginType.Facebook)
                {			
                    CangkulanAnalytics.SendLoginAsFacebookUserAnalytics ();
                }
                else
                {
                    CangkulanAnalytics.SendLoginAsGuestAnalytics ();
                }   
            }
            else
            {
                CangkulanAnalytics.SendLoginGuestToFacebookAnalytics ();
            }
        }

        #endregion

        #region LEVEL_LOADED
        /// <summary>
        /// Because this object outlives scene loads, its canvas is re-bound to the new scene's main
        /// camera on every load. The offline panel reopens only in online mode, when there is no
        /// connection and no game is being played.
        /// </summary>
        private void OnLevelWasLoaded(int level)
		{
			CameraCanvasManager.SetCameraCanvas (_canvas, Camera.main);
			if (level != 2 && level != 3  && !_isConnected && _isOnlineMode && !_networkControllerClient.IsPlaying)  // not singleplayer scene, skip retry
			{
                LoadingNotificationManager.Instance.CloseNotification ();
				OpenOfflineModePanel ();
			}

			if (level == 1) 
			{
				CangkulanAnalytics.SendCurrentScreenAnalytics ("MainMenuScreen");
			} 
			else if (level == 2) 
			{
				CangkulanAnalytics.SendCurrentScreenAnalytics ("SinglePlayerScreen");
			} 
			else if (level == 3) 
			{
				CangkulanAnalytics.SendCurrentScreenAnalytics ("MultiPlayerScreen");
			}
		}
		#endregion
	}
}
