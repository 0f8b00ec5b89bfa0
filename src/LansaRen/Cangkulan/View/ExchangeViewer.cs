/*
 * Drives the card exchange panel. SetPicture fills the profile images, and GetAnimatorExchange
 * picks the animation for a pair of players. OpenExchangePanel shows the panel in one of two
 * modes: an animated sequence with the title hidden and the buttons locked, or an interactive
 * screen. Card counts are written as at least two digits.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.View
{
    public class ExchangeViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _exchangePanel;

        [SerializeField]
        private GameObject _titleExchangePanel;

        [SerializeField]
        private Text[] _cardAmountExchangePanel;

        [SerializeField]
        private Animator[] _exchangeAnim;

        [SerializeField]
        private Button[] _exchangeButton;

        [SerializeField]
        private RawImage[] _profilePictureHolder;

        public Button[] ExchangeButton {
            get
            {
                return _exchangeButton;
            }
        }

        public void SetPicture(Texture2D[] profilePicture)
        {
            if (profilePicture != null)
            {
                int length = _profilePictureHolder.Length;
                int totalProfile = profilePicture.Length;

                // Pictures are applied only when both arrays have the same length; a null entry
                // keeps that slot's current texture.
                if (length == totalProfile)
                {
                    for (int i = 0; i < length; i++)
                    {
                        if (profilePicture[i] != null)
                        {
                            _profilePictureHolder[i].texture = profilePicture[i];
                        }
                    }
                }
                else
                {
                    Debug.LogError("data length not same");
                }
            }
            else
            {
                Debug.LogError("profile picture null");
            }
        }

        public void OpenExchangePanel(bool isAnimation)
        {
            _titleExchangePanel.SetActive(!isAnimation);
            _exchangePanel.SetActive(true);

            int max = _exchangeButton.Length;
            for (int i = 0; i < max; ++i)
            {
                if (_exchangeButton[i] != null)
                {
                    _exchangeButton[i].interactable = !isAnimation;
                }
            }
        }

        public void CloseExchangePanel()
        {
            _exchangePanel.SetActive(false);
        }

        public Animator GetAnimatorExchange(int indexFirstPlayer, int indexSecondPlayer)
        {
            int index;
            // Maps each unordered pair of the four player indices to one of six animators: (0,1)
            // to 0, (0,2) to 1, (1,2) to 2, (1,3) to 3, (2,3) to 4. The pair (0,3) is handled
            // separately as 5, because the sum rule would give 2.
            if((indexFirstPlayer == 0 && indexSecondPlayer == 3) ||
                (indexFirstPlayer == 3 && indexSecondPlayer == 0))
            {
                index = 5;
            }
            else
            {
                index = indexFirstPlayer + indexSecondPlayer - 1;
            }

            return _exchangeAnim[index];
        }

        public void SetValueCardAmountExchangePanel(int indexView, int amount)
        {
            // amount / 10 is above 0 only from 10 upward, so 7 becomes "07" while 12 stays "12".
            if (amount / 10 > 0)
                _cardAmountExchangePanel[indexView].text = amount.ToString();
            else
                _cardAmountExchangePanel[indexView].text = "0" + amount.ToString();
        }
    }
}
