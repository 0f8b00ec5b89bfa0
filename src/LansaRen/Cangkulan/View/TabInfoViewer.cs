/*
 * Holds one shop tab's content object, button image and scrollbar, which ShopWindowViewer.OpenTab
 * toggles and resets. The setters allow these references to be swapped at runtime.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using UnityEngine.UI;

    [System.Serializable]
    public class TabInfoViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _tab;
        [SerializeField]
        private Image _imageButtonTab;
        [SerializeField]
        private Scrollbar _scrollBar;

        public GameObject Tab { get { return this._tab; } set { this._tab = value; } }
        public Image ImageButtonTab { get { return this._imageButtonTab; } set { this._imageButtonTab = value; } }
        public Scrollbar ScrollBar { get { return this._scrollBar; } set { this._scrollBar = value; } }
    }
}
