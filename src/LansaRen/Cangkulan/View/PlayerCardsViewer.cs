/*
 * Manages the local hand on top of the inherited Cards list. Cards are inserted at a position or
 * appended, removed by index and returned, and dimmed or restored through their Image color. Each
 * insertion or removal calls UpdateView to refresh the layout.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    public class PlayerCardsViewer : CardsViewer
    {
        public bool IsGrouping;

        public int[] IndexNotGroupingCard;

        /// <summary>
        /// Image color multiplies the sprite, so 0.3 grey darkens a card to about a third of its
        /// brightness, while white leaves it unchanged.
        /// </summary>
        private Color _filterCardColor = new Color(0.3f, 0.3f, 0.3f);
        private Color _normalCardColor = new Color(1.0f, 1.0f, 1.0f);

        private void Awake()
        {
            // Sized from the number of names in CardType, so adding a card type grows the array
            // with it; every slot then starts at -2.
            int length = System.Enum.GetNames(typeof(Model.CardType)).Length;
            this.IndexNotGroupingCard = new int[length];

            this.InitGroupingStatus();
        }

        public void InitGroupingStatus()
        {
            for (int i = 0; i < this.IndexNotGroupingCard.Length; i++)
            {
                this.IndexNotGroupingCard[i] = -2;
            }
        }
        public void AddCard(int index, GameObject card)
        {
            // An index of -1 appends. Any other index inserts before that position and must lie
            // between 0 and the current count.
            if (index != -1)
            {
                this.Cards.Insert(index, card);
            }
            else
            {
                this.Cards.Add(card);
            }
            this.UpdateView();
        }

        public GameObject RemoveCard(int index)
        {
            GameObject card = this.Cards[index];

            this.Cards.RemoveAt(index);
            this.UpdateView();
            return card;
        }

        public void SetFilterCard(int index)
        {
            GameObject card = this.Cards[index];
            Image img = card.GetComponent<Image>();
            img.color = this._filterCardColor;
        }
        public void ResetFilterCard(int index)
        {
            GameObject card = this.Cards[index];
            Image img = card.GetComponent<Image>();
            img.color = this._normalCardColor;
        }
    }
}
