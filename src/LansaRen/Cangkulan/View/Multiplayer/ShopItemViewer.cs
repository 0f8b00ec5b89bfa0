/*
 * Bundles the serialized widgets of one shop entry (images, name, description, price, gem symbol
 * and button) behind properties, so shop code can fill an entry without knowing its layout.
 * ItemIcon is the only property with a setter, letting callers swap the referenced Image itself.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ShopItemViewer : MonoBehaviour
    {
        [SerializeField]
        private Image _itemImage;
        [SerializeField]
        private Text _itemName;
        [SerializeField]
        private Text _itemDescription;
        [SerializeField]
        private Text _itemPrice;
        [SerializeField]
        private Image _itemIcon;
        [SerializeField]
        private Button _itemButton;
        [SerializeField]
        private Image _buttonImage;
        [SerializeField]
        private Image _gemSymbol;

        public Image ItemImage { get { return this._itemImage; } }
        public Text ItemName { get { return this._itemName; } }
        public Text ItemDescription { get { return this._itemDescription; } }
        public Text ItemPrice { get { return this._itemPrice; } }
        public Image ItemIcon { get { return this._itemIcon; } set { this._itemIcon = value; } }
        public Button ItemButton { get { return this._itemButton; } }
        public Image GemSymbol { get { return this._gemSymbol; } }
        public Image ButtonImage { get { return this._buttonImage; } }
    }
}
