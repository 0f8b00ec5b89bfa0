/*
 * Shows the level-up panel with the bonus gem amount as plain digits, and ClosePanel hides it
 * again.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using UnityEngine;
    using UnityEngine.UI;

	public class LevelupViewer : MonoBehaviour 
	{
        [SerializeField]
        private Text _bonusGem;

        [SerializeField]
        private GameObject _levelupPanel;

        public void UpdateView(int bonusGem)
        {
            _levelupPanel.SetActive(true);
            _bonusGem.text = bonusGem.ToString();
        }

        public void ClosePanel()
        {
            _levelupPanel.SetActive(false);
        }
	}
}
