/*
 * Shows the first cardNumber deck images and hides the rest. For example, 3 of 5 activates indices
 * 0 to 2, and 0 or less hides all.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;

    public class DeckViewer : MonoBehaviour
    {
        public GameObject[] CardDeck;

        public void UpdateView(int cardNumber)
        {
            var max = CardDeck.Length;
            for (int i = 0; i < max; ++i)
            {
                if (i < cardNumber)
                    CardDeck[i].SetActive(true);
                else
                    CardDeck[i].SetActive(false);
            }
        }
    }
}
