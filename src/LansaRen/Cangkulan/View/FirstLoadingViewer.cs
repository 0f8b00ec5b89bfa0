/*
 * Updates the first loading screen's progress bar. Once a value of 1 or more arrives, it reveals
 * the tap-to-play text, makes the invisible button clickable and sets the loading text to
 * complete. Lower values only move the bar and never undo that.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using UnityEngine.UI;

    public class FirstLoadingViewer : MonoBehaviour
    {
        [SerializeField]
        Text _tapToPlay;

        [SerializeField]
        Slider _progressBar;

        [SerializeField]
        Button _invisButton;

        [SerializeField]
        Text _loadingText;

        public void UpdateProgressBar(float value)
        {
            _progressBar.value = value;
            if (value >= 1)
            {                
                _tapToPlay.gameObject.SetActive(true);
                _invisButton.interactable = true;
                _loadingText.text = "complete";
            }
        }
    }
}
