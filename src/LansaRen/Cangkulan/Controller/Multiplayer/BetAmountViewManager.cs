/*
 * Builds one list row for each entry in Bets when the object starts. Each row's button passes its
 * bet amount to BetViewAction and plays the tap sound.
 */
using LansaRen.Cangkulan.View.Multiplayer;
using LansaRen.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    public class BetAmountViewManager : MonoBehaviour
    {
        #region VARIABEL
        public int[] Bets;

        public GameObject BetPrefab;

        public ListViewVerticalGenerator LVGenerator;

        public BetViewHandler BetViewAction;
        #endregion

        #region MONOBEHAVIOUT LIFETIMES
        private void Start()
        {
            GenerateBetView();
        }
        #endregion

        #region PRIVATE FUNCTIONS
        private void GenerateBetView()
        {
            GameObject betObject;
            int length = Bets.Length;
            BetViewer betViewer;
            for (int i = 0; i < length; i++)
            {
                betObject = Instantiate(BetPrefab);
                betViewer = betObject.GetComponent<BetViewer>();
                // A bet of 0 is shown as a no-filter option instead of as an amount.
                if (Bets[i] == 0)
                {
                    betViewer.BetAmount.text = "No Filter";
                }
                else
                {
                    betViewer.BetAmount.text = Bets[i].ToString();
                }

                SetBetButtonListener(betViewer.BetButton, Bets[i]);
                // The third argument is true only for the last row; for example, with 3 entries it
                // is true only when i is 2.
                LVGenerator.GenerateList(i, betObject, i == length - 1);
            }
        }

        private void SetBetButtonListener(Button button, int betAmount)
        {
            // Passing betAmount as a parameter gives each listener its own copy, which capturing
            // the loop counter would not.
            button.onClick.AddListener(delegate
            {
                // BetViewAction must be assigned before any button is clicked.
                BetViewAction(betAmount);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }
        #endregion
    }
}
