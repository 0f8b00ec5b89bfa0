/*
 * Fills the single-player result screen: the winner's name, one name and picture per ranking slot,
 * and ShowPanel to reveal it.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using UnityEngine.UI;
    using LansaRen.Cangkulan.Model;

    public class GameResultSingleplayerViewer : MonoBehaviour
    {
        [SerializeField]
        private Text _winnerGameText;

        [SerializeField]
        private Text[] _winnerRangkingText;

        [SerializeField]
        private RawImage[] _profilePicture;

        [SerializeField]
        private GameObject _panel;

        public void SetWinnerGameText(string winnerName)
        {
            _winnerGameText.text = winnerName;
        }

        public void UpdateRangkingView(int index, Player p)
        {
            Debug.Log("UpdateRangkingView");
            // index must be inside both arrays, or the indexer throws before this check. A null
            // slot only logs an error, and a player without a picture keeps the slot's previous
            // texture.
            if(_winnerRangkingText[index] != null && _profilePicture[index] != null)
            {
                _winnerRangkingText[index].text = p.Name;
                if (p.ProfilePicture != null)
                {
                    _profilePicture[index].texture = p.ProfilePicture;
                }
            }
            else
            {
                Debug.LogError("update rangking view error, view null");
            }
        }

        public void ShowPanel()
        {
            _panel.SetActive(true);
        }
    }
}
