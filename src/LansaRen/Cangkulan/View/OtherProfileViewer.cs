/*
 * Shows another player's profile in a popup window. UpdateView opens the window, then writes name,
 * picture, level, gem count and win count from an OtherData. It also looks up the equipped sleeve
 * and table icons in the ShopItemManager singleton. CloseWindow just hides the window again.
 */
namespace LansaRen.Cangkulan.View
{
    using LansaRen.Cangkulan.Controller;
    using UnityEngine;
    using UnityEngine.UI;
    using LansaRen.Utility;

    public class OtherProfileViewer : MonoBehaviour
    {
        [SerializeField]
        private Text _name;
        [SerializeField]
        private RawImage _profilePicture;
        [SerializeField]
        private Text _levelLarge;
        [SerializeField]
        private Text _levelSmall;
        [SerializeField]
        private Text _gem;
        [SerializeField]
        private Text _Win;
        [SerializeField]
        private Image _cardUsedPictureHolder;
        [SerializeField]
        private Image _tableUsedPictureHolder;
        [SerializeField]
        private GameObject _window;

        public void UpdateView(Model.OtherData data)
        {
            _window.SetActive(true);

            _name.text = data.Name;
            // A null picture clears the previous texture, which may be from the last player
            // shown.
            if (data.ProfilePicture != null)
            {
                this._profilePicture.texture = data.ProfilePicture;
            }
            else
            {
                this._profilePicture.texture = null;
            }
            // For level 7, the large label reads "Lvl : 7" while the small one shows just "7".
            _levelLarge.text = "Lvl : " + data.Level;
            _levelSmall.text = data.Level.ToString();

            // Gem formatting is delegated to NumberFormatManager, unlike MyDataViewer, which
            // formats with "#,#" itself.
            this._gem.text = NumberFormatManager.ToStringMoneyFormat(data.Gem);

            _Win.text = data.Win.ToString();

            this._cardUsedPictureHolder.sprite = ShopItemManager.Instance.GetCardSleeveById(data.SelectedSleeve).Icon;
            this._tableUsedPictureHolder.sprite = ShopItemManager.Instance.GetBackgroundById(data.SelectedTable).Icon;
        }

        public void CloseWindow()
        {
            this._window.SetActive(false);
        }
    }
}
