/*
 * Shows the state of each booster purchase button. The text, gem icon, background, buy flag and
 * button arrays are all indexed by the same button number. Each button is in one of three states:
 * not bought (price with gem icon), bought but unused, or in use, and each state has its own label
 * and background sprite. SetBoosterUsedStatus then switches which bought booster is marked as in
 * use.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using UnityEngine.UI;
    using UnityEngine;
    using System.Globalization;

    public class BuyBoosterCardViewer : MonoBehaviour
    {
        [SerializeField]
        Text[] _textOnBoosterButton;

        [SerializeField]
        Image[] _gemImageOnBoosterButton;

        [SerializeField]
        Image[] _backgroundBoosterButton;

        [SerializeField]
        Sprite[] _backgroundBoosterButtonSprite;

        [SerializeField]
        bool[] _buttonBuyStatus;

        [SerializeField]
        Button[] _buyBoosterButton;

        /// <summary>
        /// Only the first instance to wake is stored; later instances still run but are not
        /// reachable through Instance.
        /// </summary>
        private static BuyBoosterCardViewer _instance;

        public static BuyBoosterCardViewer Instance
        {
            get
            {
                return _instance;
            }
        }

        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }

            // Replaces any serialized flags with an all-false array sized to the text array, so
            // every button counts as not bought until a setter runs.
            _buttonBuyStatus = new bool[_textOnBoosterButton.Length];

        }

        public void SetBoosterButtonView(int indexButton, bool CanBuy, bool buyStatus, bool useStatus, int price)
        {
            // useStatus takes precedence over buyStatus. Only when both are false is the price
            // shown and interactability set from CanBuy.
            if (useStatus)
            {
                SetBoosterButtonHasUsed(indexButton);
            }
            else if (buyStatus)
            {
                SetBoosterButtonCanBeUsed(indexButton);
            }
            else
            {
                // The "#,#" format groups thousands with commas, so 1500 becomes "1,500", and a
                // price of 0 formats as an empty string.
                _textOnBoosterButton[indexButton].text = price.ToString("#,#", CultureInfo.InvariantCulture );
                _gemImageOnBoosterButton[indexButton].enabled = true;
                _backgroundBoosterButton[indexButton].sprite = _backgroundBoosterButtonSprite[(int)BoosterButtonState.NotBuy];
                _buttonBuyStatus[indexButton] = false;

                if (CanBuy)
                {
                    _buyBoosterButton[indexButton].interactable = true;
                }
                else
                {
                    _buyBoosterButton[indexButton].interactable = false;
                }
            }
        }

        public void SetBoosterButtonCanBeUsed(int indexButton)
        {
            _textOnBoosterButton[indexButton].text = "Pakai";
            _gemImageOnBoosterButton[indexButton].enabled = false;
            _backgroundBoosterButton[indexButton].sprite = _backgroundBoosterButtonSprite[(int)BoosterButtonState.NotUse];
            _buttonBuyStatus[indexButton] = true;
            _buyBoosterButton[indexButton].interactable = true;
        }

        public void SetBoosterButtonHasUsed(int indexButton)
        {
            _textOnBoosterButton[indexButton].text = "Batal Pakai";
            _gemImageOnBoosterButton[indexButton].enabled = false;
            _backgroundBoosterButton[indexButton].sprite = _backgroundBoosterButtonSprite[(int)BoosterButtonState.Used];
            _buttonBuyStatus[indexButton] = true;
            _buyBoosterButton[indexButton].interactable = true;
        }

        public void SetBoosterUsedStatus(int indexButton, bool useStatus)
        {
            // Only bought buttons change. The one at indexButton shows the in-use label when
            // useStatus is true, and every other bought one reverts to the unused label, so at
            // most one reads as in use. Gem icons and interactability are left as they were.
            int max = _textOnBoosterButton.Length;
            for (int i = 0; i < max; ++i)
            {
                if (_buttonBuyStatus[i])
                {
                    if (i == indexButton && useStatus)
                    {
                        _textOnBoosterButton[i].text = "Batal Pakai";
                        _backgroundBoosterButton[i].sprite = _backgroundBoosterButtonSprite[(int)BoosterButtonState.Used];
                    }
                    else
                    {
                        _textOnBoosterButton[i].text = "Pakai";
                        _backgroundBoosterButton[i].sprite = _backgroundBoosterButtonSprite[(int)BoosterButtonState.NotUse];
                    }
                }
            }
        }

        /// <summary>
        /// Each value is the index into _backgroundBoosterButtonSprite: NotBuy 0, NotUse 1, Used 2.
        /// </summary>
        private enum BoosterButtonState
        {
            NotBuy, NotUse, Used
        }
    }
}
