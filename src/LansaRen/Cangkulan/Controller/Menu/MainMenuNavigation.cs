/*
 * Switches main-menu panels by activating one GameObject and deactivating another, and reports the
 * resulting screen name to analytics. Open methods send the new screen's name. Close methods send
 * the name of whichever panel is left visible, checking panels in a fixed order. Every method is
 * public, takes no parameters and reads only serialized panels and MyDataViewer, so each one can
 * be called from a button.
 */
using LansaRen.Cangkulan.View.Multiplayer;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller.Menu
{
    public class MainMenuNavigation : MonoBehaviour
    {
        #region DEKLARASI VARIABLE
        [SerializeField]
        private GameObject _mainMenu;

        [SerializeField]
        private GameObject _multiPlayerMenu;

        [SerializeField]
        private GameObject _createRoomMenu;

        [SerializeField]
        private GameObject _shopWindow;

        [SerializeField]
        private GameObject _dailyQuestPanel;

        [SerializeField]
        private GameObject _buyBoosterCardWindow;

        [SerializeField]
        private GameObject _dailyLoginRewardWindow;

        [SerializeField]
        private GameObject _leaderboardWindow;

        [SerializeField]
        private GameObject _friendListWindow;

        /// <summary>
        /// Set on every Awake with no DontDestroyOnLoad, so it refers to the most recently awakened
        /// copy.
        /// </summary>
        private static MainMenuNavigation _instance;
        public static MainMenuNavigation Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Exposes the room panel so other code can check or change whether it is active.
        /// </summary>
        public GameObject CreateRoomMenu
        {
            get
            {
                return _createRoomMenu;
            }
        }
        #endregion

        #region FUNGSI AWAKE START MONOBEHAVIOUR
        private void Awake()
        {
            _instance = this;
        }
        #endregion

        #region FUNGSI NAVIGASI MENU
        //Navigasi dari Main Menu ke multiplayer menu
        public void MainToMultiPlayerMenu()
        {
            _mainMenu.SetActive(false);
            _multiPlayerMenu.SetActive(true);
        }

        //Navigasi dari Multiplayer menu ke Main Menu
        public void MultiPlayerToMainMenu()
        {
            _mainMenu.SetActive(true);
            _multiPlayerMenu.SetActive(false);
        }

        //Navigasi dari Multiplayer menu ke Create Room Menu
        public void MultiPlayerToCreateRoomMenu()
        {
            if (_multiPlayerMenu != null || _createRoomMenu != null)
            {
                _multiPlayerMenu.SetActive(false);
                _createRoomMenu.SetActive(true);
            }
        }

        //navigasi dari Create Room Menu ke Multiplayer Menu:
        public void CreateRoomToMultiPlayerMenu()
        {
            _createRoomMenu.SetActive(false);
            _multiPlayerMenu.SetActive(true);
        }

        //Navigasi ke Shop
        public void OpenShopWindow()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("ShopScreen");

            _shopWindow.SetActive(true);
        }

        //Menutup Shop
        public void CloseShopWindow()
        {
            _shopWindow.SetActive(false);

            // Checks run from the innermost view outward: the profile panel, then the room, then
            // the lobby, with the main menu as the fallback.
            if (MyDataViewer.Instance.FullInfoPanel.gameObject.activeInHierarchy)
            {
                CangkulanAnalytics.SendCurrentScreenAnalytics("ProfileScreen");
            }
            else if (_createRoomMenu.activeInHierarchy)
            {

                CangkulanAnalytics.SendCurrentScreenAnalytics("RoomScreen");
            }
            else if (_multiPlayerMenu.activeInHierarchy)
            {
                CangkulanAnalytics.SendCurrentScreenAnalytics("LobbyScreen");
            }
            else
            {
                CangkulanAnalytics.SendCurrentScreenAnalytics("MainMenuScreen");
            }
        }

        //Navigasi dari Main Menu ke Daily Quest
        public void OpenDailyQuestWindow()
        {
            // The daily quest panel replaces the main menu instead of covering it, and no screen
            // event is sent for this pair.
            _dailyQuestPanel.SetActive(true);
            _mainMenu.SetActive(false);
        }

        //Navigasi dari Daily Quest ke Main Menu
        public void CloseDailyQuestWindow()
        {
            _dailyQuestPanel.SetActive(false);
            _mainMenu.SetActive(true);
        }

        //Navigasi ke Buy Booster
        public void OpenBuyBoosterCardWindow()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("BuyBoosterScreen");
            // The booster, shop, daily reward, leaderboard and friend windows are overlays: only
            // their own panel is toggled, and the panel beneath stays as it was.
            _buyBoosterCardWindow.SetActive(true);
        }

        //Menutup Buy Booster
        public void CloseBuyBoosterCardWindow()
        {
            _buyBoosterCardWindow.SetActive(false);
            CangkulanAnalytics.SendCurrentScreenAnalytics("CreateRoom");
        }

        //Navigasi dari Main menu ke DailyLoginReward
        public void OpenDailyLoginRewardWindow()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("DailyRewardScreen");
            _dailyLoginRewardWindow.SetActive(true);
        }

        //Navigasi dari Daily login reward ke Main Menu
        public void CloseDailyLoginRewardWindow()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("MainMenuScreen");
            _dailyLoginRewardWindow.SetActive(false);
        }

        public void OpenLeaderboardWindow()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("LeaderboardScreen");

            _leaderboardWindow.SetActive(true);
        }

        public void CloseLeaderboardWindow()
        {
            _leaderboardWindow.SetActive(false);

            CangkulanAnalytics.SendCurrentScreenAnalytics("MainMenuScreen");
        }

        public void OpenFriendListWindow()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("InviteFriendScreen");
            _friendListWindow.SetActive(true);
        }

        public void CloseFriendListWindow()
        {
            _friendListWindow.SetActive(false);

            // The room panel decides which screen is reported: the room if it is still active,
            // otherwise the main menu.
            if (!_createRoomMenu.gameObject.activeInHierarchy)
            {
                CangkulanAnalytics.SendCurrentScreenAnalytics("MainMenuScreen");
            }
            else
            {
                CangkulanAnalytics.SendCurrentScreenAnalytics("RoomScreen");
            }
        }
        #endregion
    }
}
