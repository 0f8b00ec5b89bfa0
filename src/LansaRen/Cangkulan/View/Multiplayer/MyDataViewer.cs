/*
 * Pushes one MyData snapshot into every place the local player's data appears: a full profile
 * panel, a compact header, the lobby gem counter, the shop gem counter and the icons of the
 * equipped sleeve and table. UpdateInfo is the single entry point and runs the five setters in
 * turn. Each setter writes only its own widgets, so they share no state beyond the serialized
 * references. The most recently awakened instance registers itself as the static Instance, and
 * other code reaches the panels and buttons through the read-only properties.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using LansaRen.Cangkulan.Controller;
    using LansaRen.Cangkulan.Model;
    using System.Globalization;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class MyDataViewer : MonoBehaviour
    {
        [SerializeField]
        private Text _levelMiniInfo;
        [SerializeField]
        private Text _gemMiniInfo;
        [SerializeField]
        private RawImage _profilePictureMiniInfo;

        [SerializeField]
        private Text _nameFullInfo;
        [SerializeField]
        private Text _levelFullInfoSmall;
        [SerializeField]
        private Text _levelFullInfoLarge;
        [SerializeField]
        private Text _gemFullInfo;
        [SerializeField]
        private Text _expFullInfo;
        [SerializeField]
        private Text _winFullInfo;
        [SerializeField]
        private Text _winRatioFullInfo;
        [SerializeField]
        private Button _facebookLoginButton;
        [SerializeField]
        private Button _setTableButton;
        [SerializeField]
        private Button _setSleeveCardButton;
        [SerializeField]
        private RawImage _profilePictureFullInfo;
        [SerializeField]
        private Image _cardUsedPictureHolder;
        [SerializeField]
        private Image _tableUsedPictureHolder;

        [SerializeField]
        private Text _gemLobbyInfo;
        [SerializeField]
        private Text _gemShopInfo;

        [SerializeField]
        private GameObject _fullInfoPanel;
        [SerializeField]
        private GameObject _miniInfoPanel;
        /// <summary>
        /// Holds whichever instance woke last; a second viewer in the scene replaces the first
        /// rather than being rejected.
        /// </summary>
        private static MyDataViewer _instance;
        
        public static MyDataViewer Instance { get { return _instance; } }
        public GameObject FullInfoPanel { get { return _fullInfoPanel; } }
        public GameObject MiniInfoPanel { get { return _miniInfoPanel; } }
        public Button FacebookLoginButton { get { return _facebookLoginButton; } }
        public Button SetTableButton { get { return _setTableButton; } }
        public Button SetSleeveCardButton { get { return _setSleeveCardButton; } set { _setSleeveCardButton = value; } }

        private void Awake()
        {
            _instance = this;
        }
        private void OnDestroy()
        {
            // Clears the static reference only when it still points here, so destroying an older
            // viewer does not null out a newer one that replaced it in Awake.
            if (_instance == this)
            {
                _instance = null;
            }
        }
        
        /// <summary>
        /// Each setter reads myData on its own, so a null profile picture or a missing shop item
        /// logs an error without stopping the later setters.
        /// </summary>
        public void UpdateInfo(MyData myData)
        {
            SetFullInfo(myData);
            SetMiniInfo(myData);
            SetLobbyGemInfo(myData);
            SetGemInfo(myData);
            SetItemIcon(myData);
        }
        private void SetFullInfo(MyData myData)
        {
            int maxExp = myData.MaxExp;
            // The "#,#" pattern with the invariant culture groups thousands with commas, so 12500
            // becomes "12,500".
            string maxExpString = maxExp.ToString("#,#", CultureInfo.InvariantCulture);

            // When the picture is null, the previous texture stays on screen and only an error is
            // logged.
            if (myData.ProfilePicture != null)//if profile picture succesfuly loaded
            {
                this._profilePictureFullInfo.texture = myData.ProfilePicture;
            }
            else
            {
                Debug.LogError("show view profile picture error, data null");
            }

            _nameFullInfo.text = myData.Name;

            // The "#,#" pattern renders zero as an empty string, so zero is written out as "0"
            // explicitly; the same guard appears for every gem and exp field below.
            if (myData.Gem == 0)
            {
                this._gemFullInfo.text = 0 + string.Empty;
            }
            else
            {
                _gemFullInfo.text = myData.Gem.ToString("#,#", CultureInfo.InvariantCulture);
            }

            _levelFullInfoLarge.text = "Lvl." + myData.Level;
            _levelFullInfoSmall.text = myData.Level.ToString();
            _winFullInfo.text = myData.Win.ToString();
            // WinRate is printed with its default ToString and a percent sign appended; no
            // rounding is done here.
            _winRatioFullInfo.text = myData.WinRate.ToString() + "%";

            // Same zero guard as for gems: with MaxExp 1500, Exp 0 gives "0/1,500" and Exp 750
            // gives "750/1,500".
            if (myData.Exp == 0)
            {
                _expFullInfo.text = 0 + "/" + (maxExpString);
            }
            else
            {
                _expFullInfo.text = myData.Exp.ToString("#,#", CultureInfo.InvariantCulture) + "/" + (maxExpString);
            }
        }
        private void SetMiniInfo(MyData myData)
        {
            if (myData.ProfilePicture != null)//if profile picture succesfuly loaded
            {
                this._profilePictureMiniInfo.texture = myData.ProfilePicture;
            }
            else
            {
                Debug.LogError("show view profile picture error, data null");
            }

            if (myData.Gem == 0)
            {
                this._gemMiniInfo.text = 0 + string.Empty;
            }
            else
            {
                _gemMiniInfo.text = myData.Gem.ToString("#,#", CultureInfo.InvariantCulture);
            }

            _levelMiniInfo.text = "Lvl." + myData.Level;
        }
        private void SetLobbyGemInfo(MyData myData)
        {
            if (myData.Gem == 0)
            {
                this._gemLobbyInfo.text = 0 + string.Empty;
            }
            else
            {
                _gemLobbyInfo.text = myData.Gem.ToString("#,#", CultureInfo.InvariantCulture);
            }
        }
        private void SetGemInfo(MyData myData)
        {
            if (myData.Gem == 0)
            {
                this._gemShopInfo.text = 0 + string.Empty;
            }
            else
            {
                _gemShopInfo.text = myData.Gem.ToString("#,#", CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Looks up the equipped sleeve and table in the ShopItemManager singleton by their numeric
        /// ids. Icons are set only when both lookups return an item, so one missing item leaves
        /// both holders unchanged.
        /// </summary>
        private void SetItemIcon(MyData myData)
        {
            SleeveCardItem card = ShopItemManager.Instance.GetCardSleeveById((int)myData.SelectedSleeve);
            BackgroundItem table = ShopItemManager.Instance.GetBackgroundById((int)myData.SelectedTable);

            if (card != null && table != null)
            {
                _cardUsedPictureHolder.sprite = card.Icon;
                _tableUsedPictureHolder.sprite = table.Icon;
            }
            else
            {
                Debug.LogError("set item fail, item null");
            }
        }
        /// <summary>
        /// Toggles whether the login button accepts clicks; unlike OpenFullProfile, it can also
        /// re-enable the button.
        /// </summary>
        public void SetLoginButtonStatus(bool status)
        {
            _facebookLoginButton.interactable = status;
        }

        /// <summary>
        /// Shows the full profile panel. When isFacebookLogin is true, the login button is first
        /// made non-interactive, and it stays so until SetLoginButtonStatus changes it.
        /// </summary>
        public void OpenFullProfile(bool isFacebookLogin)
        {
            if (isFacebookLogin)
            {
                DisableFacebookLoginButton();
            }

            FullInfoPanel.SetActive(true);
        }
        /// <summary>
        /// Only hides the panel; the login button keeps whatever interactable state it was given.
        /// </summary>
        public void CloseFullProfile()
        {
            FullInfoPanel.SetActive(false);
        }

        private void DisableFacebookLoginButton()
        {
            FacebookLoginButton.interactable = false;
        }

    }
}
