/*
 * Holds a bet amount label and its button for another class to fill and wire.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using UnityEngine;
    using UnityEngine.UI;

	public class BetViewer : MonoBehaviour 
	{
        public Text BetAmount;
        public Button BetButton;
	}
}
