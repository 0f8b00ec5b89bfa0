/*
 * Fills an inspector-assigned text with a message and shows its panel, then hides that panel again
 * when ClosePanel is called.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.View
{
    public class BuyGemSuccessViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private UnityEngine.UI.Text _infoText;

        public void OpenPanel(string message)
        {
            _infoText.text = message;
            _panel.SetActive(true);
        }

        public void ClosePanel()
        {
            _panel.SetActive(false);
        }
    }
}
