/*
 * Lays out a player's card objects under ParentCard in a shape chosen by PlayerPosition: a centred
 * row at the bottom, arcs on a circle for the left, right and top seats, and a row starting at the
 * origin for Temp. UpdateView reparents and reorders every card, then runs one layout method that
 * writes each card's anchored position and z rotation. EnemyCardsViewer changes Cards and calls
 * UpdateView after each change.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using System.Collections.Generic;
    
    public abstract class CardsViewer : MonoBehaviour
    {
        public enum Position { Bottom, Left, Top, Right, Temp };

        private const int _numberAdditionalSibling = 2;

        public Transform ParentCard;
        public Position PlayerPosition;
        public List<GameObject> Cards;

        /// <summary>
        /// CardRange is the x step of the Bottom and Temp rows; DifferentAngle is the rotation step
        /// in degrees between cards on the arcs.
        /// </summary>
        public float CardRange;
        public float DifferentAngle;

        public void UpdateView()
        {
            // Must run first because it zeroes every anchored position, so the rows that keep the
            // existing y end with y = 0.
            SetParentCard();
            if (PlayerPosition == Position.Bottom)
                SetPositionBottom();
            else if (PlayerPosition == Position.Left)
                SetPositionLeft();
            else if (PlayerPosition == Position.Top)
                SetPositionTop();
            else if (PlayerPosition == Position.Right)
                SetPositionRight();
            else if (PlayerPosition == Position.Temp)
                SetPositionTemp();
        }

        public void SetPositionBottom()
        {
            // Integer half of the count centres the row on 0: with CardRange 100, four cards sit
            // at -150, -50, 50, 150 and three cards at -100, 0, 100.
            bool isGenap = Cards.Count % 2 == 0;
            Vector3 rot = new Vector3(0, 0, 0);
            float x;
            if (isGenap)
                x = -(Cards.Count / 2) * CardRange + (CardRange / 2);
            else
                x = -(Cards.Count / 2) * CardRange;

            for (int i = 0; i < Cards.Count; i++)
            {
                var rect = Cards[i].GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
                rect.eulerAngles = rot;
                x += CardRange;
            }
        }

        public void SetPositionLeft()
        {
            float radius = 55; // radius
            int totalItem = Cards.Count;
            float offsetX = 17; // range between each card
            // x rises by 17 per card and ends at the radius; with three cards it runs 21, 38, 55
            // while the circle value runs about -50.8, -39.8, 0, and the rotation falls to 0 on
            // the last card.
            float x = radius - ((totalItem - 1) * offsetX); // y in circle
            float y = -GetXOrYFromEquationCircle(radius, x);
            float rotAngle = (totalItem - 1) * DifferentAngle;
            Vector3 rot = new Vector3(0, 0, rotAngle);

            for (int i = 0; i < totalItem; i++)
            {
                var rect = Cards[i].GetComponent<RectTransform>();
                // The circle value becomes the horizontal coordinate and x the vertical one, which
                // gives an arc on the left side.
                rect.anchoredPosition = new Vector2(y, x);
                rect.eulerAngles = rot;
                x += offsetX;
                y = -GetXOrYFromEquationCircle(radius, x);
                rotAngle -= DifferentAngle;
                rot = new Vector3(0, 0, rotAngle);
            }
        }

        /// <summary>
        /// Mirror of SetPositionLeft: the circle value is positive, and the rotation climbs from
        /// -(count-1)*DifferentAngle to 0.
        /// </summary>
        public void SetPositionRight()
        {
            float radius = 55;
            int totalItem = Cards.Count;
            var offsetX = 17;
            float x = radius - ((totalItem - 1) * offsetX);
            float y = GetXOrYFromEquationCircle(radius, x);
            float rotAngle = -((totalItem - 1) * DifferentAngle);
            Vector3 rot = new Vector3(0, 0, rotAngle);
            for (int i = 0; i < Cards.Count; i++)
            {
                var rect = Cards[i].GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(y, x);
                rect.eulerAngles = rot;
                x += offsetX;
                y = GetXOrYFromEquationCircle(radius, x);
                rotAngle += DifferentAngle;
                rot = new Vector3(0, 0, rotAngle);
            }
        }

        public void SetPositionTop()
        {
            float radius = 50;
            float x = -28;
            float offsetY = 13;
            float y = -240;
            int totalItem = Cards.Count;
            var offsetX = 13;
            // Starts at -28 + (count-1)*13 and moves down 13 per card, so the last card lands at
            // -28; three cards give about (-2, -50.0), (-15, -47.7), (-28, -41.4).
            float buff = x + ((totalItem - 1) * offsetX);
            float buff2 = -GetXOrYFromEquationCircle(radius, buff);
            float rotAngle = y + ((totalItem - 1) * DifferentAngle);
            Vector3 rot = new Vector3(0, 0, rotAngle);
            for (int i = 0; i < Cards.Count; i++)
            {
                var rect = Cards[i].GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(buff, buff2);
                rect.eulerAngles = rot;
                buff -= offsetY;
                buff2 = -GetXOrYFromEquationCircle(radius, buff);
                rotAngle -= DifferentAngle;
                rot = new Vector3(0, 0, rotAngle);
            }
        }

        public void SetPositionTemp()
        {
            Vector3 rot = new Vector3(0, 0, 0);
            float x = 0;
            for (int i = 0; i < Cards.Count; i++)
            {
                var rect = Cards[i].GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
                rect.eulerAngles = rot;
                x += CardRange;
            }
        }

        public void SetParentCard()
        {
            int total = Cards.Count;
            for (int i = 0; i < total; ++i)
            {
                var card = Cards[i];
                card.transform.SetParent(ParentCard, false);

                RectTransform rect = card.GetComponent<RectTransform>();
                rect.anchoredPosition = Vector2.zero;

                // Sibling order follows list order, so later cards draw over earlier ones.
                if(card.transform.GetSiblingIndex() != (i))
                    card.transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Returns sqrt(r² - xy²), the other coordinate of a point on a circle of radius r about
        /// the origin. For the arcs, |xy| stays within r up to seven cards; above r the result is
        /// NaN.
        /// </summary>
        private float GetXOrYFromEquationCircle(float r, float xy)
        {
            return Mathf.Sqrt((r * r) - (xy * xy));
        }
    }
}
