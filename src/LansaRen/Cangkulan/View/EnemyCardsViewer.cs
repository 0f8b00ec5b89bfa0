/*
 * Holds an opponent's card images, which CardsViewer lays out after every add or remove. A count
 * label with an icon can replace the last card's normal look. UpdateText tints that card with
 * HideColor and shows the number, UpdateViewEqualMaxCard restores NormalColor and hides the label,
 * and AddCard always returns to the plain view.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using UnityEngine.UI;

    public class EnemyCardsViewer : CardsViewer
    {
        public const int MaxCard = 7;
        public Color NormalColor;
        public Color HideColor;
        public Text CardNumber;
        public Image CardNumberIcon;

        /// <summary>
        /// Mirrors whether the label is shown, so the label is toggled only when its state actually
        /// changes.
        /// </summary>
        private bool _isTextActive;

        public bool IsAlreadyMax()
        {
            return Cards.Count == MaxCard;
        }

        public void AddCard(GameObject card)
        {
            var image = card.GetComponent<Image>();
            image.color = NormalColor;

            CardNumber.enabled = false;
            CardNumberIcon.enabled = false;
            _isTextActive = false;

            Cards.Add(card);
            UpdateView();
        }

        public GameObject RemoveCard()
        {
            // Takes the first card in the list; on an empty list the indexer throws.
            var card = Cards[0];
            var image = card.GetComponent<Image>();
            image.color = NormalColor;
            
            Cards.RemoveAt(0);
            UpdateView();

            return card;
        }

        public void UpdateText(int cardNumber)
        {
            // The last card in the list gets the tint; with no cards this indexer throws.
            var image = Cards[Cards.Count - 1].GetComponent<Image>();
            image.color = HideColor;
            if (!_isTextActive)
            {
                SetText(true);
            }

            CardNumber.text = cardNumber.ToString();
        }

        public void UpdateViewEqualMaxCard()
        {
            var image = Cards[Cards.Count - 1].GetComponent<Image>();
            image.color = NormalColor;

            if (_isTextActive)
            {
                SetText(false);
            }
        }

        public void SetText(bool status)
        {
            CardNumber.enabled = status;
            CardNumberIcon.enabled = status;

            _isTextActive = status;
        }
    }
}
