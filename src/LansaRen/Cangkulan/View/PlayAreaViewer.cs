/*
 * Lays out played cards in a diagonal stack. Each card passed to SetPlayerArea is appended to
 * PlayerAreaCards, has its rotation zeroed and is moved under PlayArea. Every card is then
 * repositioned.
 */
namespace LansaRen.Cangkulan.View
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class PlayAreaViewer : MonoBehaviour
    {
        public Transform PlayArea;

        public List<GameObject> PlayerAreaCards;
        
        public float PlayAreaCardRange;
        
        public void SetPlayerArea(GameObject card)
        {
            this.PlayerAreaCards.Add(card);

            Vector3 rotate = new Vector3(0.0f, 0.0f, 0.0f);
            RectTransform rectTransform = card.GetComponent<RectTransform>();
            rectTransform.eulerAngles = rotate;

            // Reparenting makes the card the last child, so it draws above the cards placed
            // earlier.
            card.transform.SetParent(this.PlayArea, false);

            this.UpdatePlayAreaView();
        }

        public void UpdatePlayAreaView()
        {
            // Positions follow list order: with PlayAreaCardRange 20, three cards sit at (0,0),
            // (20,-20) and (40,-40).
            float x = 0.0f;
            float y = 0.0f;
            foreach (GameObject card in this.PlayerAreaCards)
            {
                RectTransform rectTransform = card.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = new Vector2(x, y);
                x += PlayAreaCardRange;
                y -= PlayAreaCardRange;
            }
        }
    }
}
