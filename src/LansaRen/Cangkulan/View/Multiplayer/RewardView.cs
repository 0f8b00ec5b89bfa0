/*
 * Groups the serialized parts of one reward entry (validity image, title, gem amount text, icon
 * and button). Exposes them read-only, so other code can fill them in without reassigning the
 * references.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using UnityEngine.UI;
    public class RewardView : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image _valid;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _title;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _gemAmount;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.RawImage _icon;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button _button;

        public Image Valid { get { return _valid; } }
        public Text Title { get { return _title; } }
        public Text GemAmount { get { return _gemAmount; } }
        public RawImage Icon { get { return _icon; } }
        public Button Button { get { return _button; } }
    }
}
