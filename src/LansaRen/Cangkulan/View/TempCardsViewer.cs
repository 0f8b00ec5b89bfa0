/*
 * Holds a temporary card row on top of CardsViewer. Cards are only appended, or removed by index
 * and returned, with UpdateView refreshing the layout after each change.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    public class TempCardsViewer : CardsViewer
    {
        public void AddCard(GameObject card)
        {
            this.Cards.Add(card);
            this.UpdateView();
        }

        public GameObject RemoveCard(int index)
        {
            GameObject card = this.Cards[index];

            this.Cards.RemoveAt(index);
            this.UpdateView();
            return card;
        }
    }
}
