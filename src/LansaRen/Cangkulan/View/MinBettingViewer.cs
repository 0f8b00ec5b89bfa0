/*
 * Runs the minimum-bet selector, made of a panel of choices, an invisible button shown alongside
 * it, a text for the selected bet and an optional placeholder. OpenCloseBetPanel toggles the
 * panel, OpenBetPanel and CloseBetPanel set it explicitly, and UpdateView writes a chosen amount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.View
{
    public class MinBettingViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _betPanel;

        [SerializeField]
        private GameObject _invisButton;

        [SerializeField]
        private Text _betSelected;

        [SerializeField]
        private Text _placeHolder;

        [SerializeField]
        private Scrollbar _scrollBar;

        public void OpenCloseBetPanel(int filterBetValue)
        {
            Debug.Log("OpenCloseBetPanel " + filterBetValue);
            _scrollBar.value = 1;
            SetVisiblePlaceholder(true);
            // A filter of 0 shows an empty selection text; any other value is written but kept
            // hidden.
            if (filterBetValue == 0)
            {
                _betSelected.text = string.Empty;
                _betSelected.gameObject.SetActive(true);
            }                
            else
            {
                _betSelected.gameObject.SetActive(false);
                _betSelected.text = filterBetValue.ToString();
            }                

            // activeInHierarchy is also false when a parent is inactive, and in that case this
            // call activates the panel and button.
            bool isOpenBet = _betPanel.activeInHierarchy;
            if (!isOpenBet)
                Debug.Log("active invis button");
            _betPanel.SetActive(!isOpenBet);
            _invisButton.SetActive(!isOpenBet);
        }

        public void OpenBetPanel(bool isGemAlreadySet)
        {
            _scrollBar.value = 1;
            _betPanel.SetActive(true);
            _invisButton.SetActive(isGemAlreadySet);
        }

        public void CloseBetPanel()
        {
            _betPanel.SetActive(false);
            _invisButton.SetActive(false);
        }

        public void UpdateView(int betAmount)
        {
            Debug.Log("update view bet " + betAmount);
            _betSelected.gameObject.SetActive(false);
            _invisButton.SetActive(false);
            // A bet of 0 clears the text and shows the placeholder; otherwise the amount replaces
            // the placeholder. In both cases the text object is hidden while it changes and shown
            // again at the end.
            if (betAmount != 0)
            {
                SetVisiblePlaceholder(false);
                _betSelected.text = betAmount.ToString();
            }
            else
            {
                SetVisiblePlaceholder(true);
                _betSelected.text = string.Empty;
            }
            _betSelected.gameObject.SetActive(true);
        }

        private void SetVisiblePlaceholder(bool status)
        {
            if (_placeHolder != null)
            {
                _placeHolder.enabled = status;
            }
        }
    }

}
