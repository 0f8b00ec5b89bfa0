/*
 * Fills the multiplayer result panel from an array of per-player results, one row per entry, then
 * shows the panel.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using LansaRen.Cangkulan.Model;
    using System.Globalization;
    using UnityEngine;
    using UnityEngine.UI;

    public class GameResultMultiplayerViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _resultPanel;

        [SerializeField]
        private Text _playerWinnerText, _winningStreak;

        [SerializeField]
        private Text[] _listPlayerName, _listGem, _listGemBonus, _listExp;

        [SerializeField]
        private RawImage[] _listProfilePicture;

        public void UpdateView(GameResultData[] result)
        {
            // Each result goes to the row with the same index, so the array must not be longer
            // than the row arrays.
            int max = result.Length;    
            for (int i = 0; i < max; ++i)
            {
                Debug.Log(result[i].ToString());
                UpdateViewPerItem(i, result[i]);
            }
            
            _resultPanel.SetActive(true);
        }

        private void UpdateViewPerItem(int index, GameResultData playerResult)
        {
            // The first entry is treated as the winner and also fills the headline and the streak
            // text; a streak of 3 shows "3X".
            if (index == 0)
            {
                _playerWinnerText.text = playerResult.Name + " Menang";
                _winningStreak.text = (playerResult.WinningStreak).ToString() + "X";
            }

            _listPlayerName[index].text = playerResult.Name;
            // The "#,#" format turns 0 into an empty string, so zero is written as "0" explicitly;
            // 12500 becomes "12,500".
            if (playerResult.Gem == 0)
                _listGem[index].text = "0";
            else
                _listGem[index].text = playerResult.Gem.ToString("#,#", CultureInfo.InvariantCulture);

            if (playerResult.GemBonus == 0)
                _listGemBonus[index].text = "0";
            else
                _listGemBonus[index].text = playerResult.GemBonus.ToString("#,#", CultureInfo.InvariantCulture);


            // Without a picture the row keeps its previous texture.
            if (playerResult.ProfilePicture != null)
            {
                _listProfilePicture[index].texture = playerResult.ProfilePicture;
            }

            _listExp[index].text = playerResult.Exp.ToString() + " XP";
        }

        public void ClosePanel()
        {
            _resultPanel.SetActive(false);
        }
    }
}
