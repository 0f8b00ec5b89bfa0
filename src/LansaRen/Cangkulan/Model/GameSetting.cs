/*
 * Holds fixed game configuration as compile-time constants, plus one shared object with three
 * on/off preferences that all start enabled. Callers reach the preferences only through Instance,
 * which builds the object on first access and returns that same object afterwards.
 */
namespace LansaRen.Cangkulan.Model
{
    public class GameSetting
    {
        public const bool IsDevelopment = false;
        public const int ClientVersion = 1;

        public const int PlayerNumber = 4;
        public const int MinBet = 50;
        public const float Timeout = 40f;

        public const string BundleIdentifier = "com.example.cangkulanmania";

        public const string AppIdOneSignal = "YOUR_ONESIGNAL_APP_ID";
        public const string SenderId = "YOUR_SENDER_ID";

        public const string InterestitialAndroidInGame = "YOUR_ADMOB_INTERSTITIAL_ANDROID_ID";
        public const string InterestitialIOSInGame = "YOUR_ADMOB_INTERSTITIAL_IOS_ID";

        /// <summary>
        /// The two thresholds below fall inside this 20-second span, with the danger mark (5) under
        /// the warning mark (10).
        /// </summary>
        public const float PlayerTurnDuration = 20f;
        public const float WarningThresholdTimer = 10f;
        public const float DangerThresholdTimer = 5f;


        private bool _isPlayHighCard;

        private bool _isEnableAnimation;
        private bool _isEnableMusic;

        private static GameSetting _instance;

        private GameSetting()
        {
            // The constructor registers itself as the shared instance, so the getter's own
            // assignment stores the same object.
            _instance = this;
            _isPlayHighCard = true;

            _isEnableAnimation = true;
            _isEnableMusic = true;
        }



        public bool IsPlayHighCard
        {
            get { return _isPlayHighCard; }
            set { _isPlayHighCard = value; }
        }

        public bool IsEnableAnimation
        {
            get { return _isEnableAnimation; }
            set { _isEnableAnimation = value; }
        }

        public bool IsEnableMusic
        {
            get { return _isEnableMusic; }
            set { _isEnableMusic = value; }
        }

        public static GameSetting Instance
        {
            get
            {
                // Creation is lazy: only the first read constructs the object, and later reads
                // skip this branch.
                if (_instance == null)
                {
                    _instance = new GameSetting();
                }

                return _instance;
            }
        }
    }
}
