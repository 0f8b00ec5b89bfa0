/*
 * String constants naming analytics events, grouped into buy, game and screen regions. Booster,
 * restart, exit, seat and play events sit between the regions. The regions only group the source
 * and have no effect at run time. Because these are const, each value is copied into the calling
 * code at compile time. Changing a string therefore renames the event as it is reported, and
 * callers in other assemblies only pick up the change after they are recompiled.
 */
namespace LansaRen.Cangkulan.Model
{
    public class AnalyticsEventNameManager
    {
        #region buy event
        public const string BuyGemEvent = "BuyGem";
        public const string BuyItemEvent = "BuyItem";

        public const string UseItemEvent = "UseItem";

        /// <summary>
        /// Has the same text as LocalDataManager.FirstTimeOpen, but the two constants are separate,
        /// so editing one leaves the other unchanged.
        /// </summary>
        public const string FirstTimeOpenEvent = "FirstTimeOpen";

        public const string LoginEvent = "Login";
        #endregion

        #region game event
        public const string ResultSinglePlayerEvent = "ResultSinglePlayer";

        public const string JoinLobbyEvent = "JoinLobby";
       
        public const string CreateRoomEvent = "CreateRoom";

        public const string LeaveRoomEvent = "LeaveRoom";
        #endregion

        public const string BuyBoosterEvent = "BuyBooster";

        public const string RestartMultiPlayerGameEvent = "RestartMultiPlayerGame";

        public const string ExitMultiPlayerGameEvent = "ExitMultiPlayerGame";

        public const string SetSeatEvent = "SetSeat";

        public const string PlayGameEvent = "PlayGame";

        #region screen event
        /// <summary>
        /// Each screen name ends in Screen, and the two Exit entries log leaving a single-player or
        /// multiplayer screen rather than opening one.
        /// </summary>
        public const string SplashScreenEvent = "SplashScreen";

        public const string LoadingScreenEvent = "LoadingScreen";

        public const string MainMenuScreenEvent = "MainMenuScreen";
        public const string ProfileScreenEvent = "ProfileScreen";
        public const string InviteFriendScreenEvent = "InviteFriendScreen";
        public const string SettingScreenEvent = "SettingScreen";
        public const string ShopScreenEvent = "ShopScreen";
        public const string LobbyScreenEvent = "LobbyScreen";
        public const string RoomScreenEvent = "RoomScreen";
        public const string SinglePlayerScreenEvent = "SinglePlayerScreen";
        public const string ExitSinglePlayerScreenEvent = "ExitSinglePlayerScreen";
        public const string MultiPlayerScreenEvent = "MultiPlayerScreen";
        public const string ExitMultiPlayerScreenEvent = "ExitMultiPlayerScreen";
        public const string LevelUpScreenEvent = "LevelUpScreen";
        public const string LeaderboardScreenEvent = "LeaderboardScreen";
        public const string TutorialScreenEvent = "TutorialScreen";
        public const string LoginScreenEvent = "LoginScreen";
        public const string InputNameScreenEvent = "InputNameScreen";
        public const string DailyRewardScreenEvent = "DailyRewardScreen";
        public const string BuyBoosterScreenEvent = "BuyBoosterScreen";
        public const string ChatScreenEvent = "ChatScreen";
        #endregion

    }
}
