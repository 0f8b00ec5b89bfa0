using System.Collections.Generic;
using LansaRen.Cangkulan.View.Multiplayer;
using LansaRen.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    /// <summary>
    /// The room owner's bet choices: one button per value of Bets; a bet above what every player
    /// in the room can cover cannot be pressed. A press passes the bet to SelectBetAction.
    /// </summary>
    public class SelectBetRoomViewManager : MonoBehaviour
    {
        public int[] Bets;
        public GameObject BetPrefab;
        public ListViewVerticalGenerator LVGenerator;

        public BetViewHandler SelectBetAction;

        private List<GameObject> _betViews = new List<GameObject>();

        public void GenerateBetView(int maxBet)
        {
            foreach (GameObject view in _betViews)
            {
                Destroy(view);
            }
            _betViews.Clear();

            int length = Bets.Length;
            for (int i = 0; i < length; i++)
            {
                GameObject betObject = Instantiate(BetPrefab);
                BetViewer betViewer = betObject.GetComponent<BetViewer>();
                betViewer.BetAmount.text = NumberFormatManager.ToStringMoneyFormat(Bets[i]);
                betViewer.BetButton.interactable = Bets[i] <= maxBet;
                SetBetButtonListener(betViewer.BetButton, Bets[i]);

                _betViews.Add(betObject);
                LVGenerator.GenerateList(i, betObject, i == length - 1);
            }
        }

        private void SetBetButtonListener(Button button, int betAmount)
        {
            button.onClick.AddListener(() =>
            {
                SelectBetAction(betAmount);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }
    }
}
