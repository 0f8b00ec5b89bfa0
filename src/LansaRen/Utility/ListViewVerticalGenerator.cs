using UnityEngine;

namespace LansaRen.Utility
{
    /// <summary>
    /// One-column list: views are added one by one under ParentList, whose height grows to hold
    /// them; all items are assumed to match the index-0 view's height. ShowedPanel is the visible
    /// window over the list, which is paged by its height.
    /// </summary>
    public class ListViewVerticalGenerator : MonoBehaviour
    {
        public Transform ParentList;
        public RectTransform ShowedPanel;
        public float Spacing;

        private float _itemHeight;
        private float _totalHeight;

        /// <summary>
        /// Index 0 must come first, as it resets the measurements.
        /// </summary>
        public void GenerateList(int index, GameObject view, bool isEndData)
        {
            view.transform.SetParent(ParentList, false);

            if (index == 0)
            {
                _itemHeight = view.GetComponent<RectTransform>().rect.height;
                _totalHeight = 0;
            }
            _totalHeight = _totalHeight + _itemHeight + Spacing;

            if (isEndData)
            {
                RectTransform listViewRect = ParentList.gameObject.GetComponent<RectTransform>();
                listViewRect.sizeDelta = new Vector2(listViewRect.rect.width, _totalHeight);
                listViewRect.anchoredPosition = new Vector2(listViewRect.anchoredPosition.x, 0);
            }
        }

        /// <summary>
        /// Forgets the measured items and scrolls back to the top; the views themselves are the
        /// caller's to remove.
        /// </summary>
        public void ClearList()
        {
            _totalHeight = 0;
            RectTransform listViewRect = ParentList.gameObject.GetComponent<RectTransform>();
            listViewRect.sizeDelta = new Vector2(listViewRect.rect.width, 0);
            listViewRect.anchoredPosition = new Vector2(listViewRect.anchoredPosition.x, 0);
        }

        /// <summary>
        /// Number of items one panel height holds, at least 1.
        /// </summary>
        public int GetAmountOfItemShowedInPanel()
        {
            float step = _itemHeight + Spacing;
            if (step <= 0)
            {
                return 1;
            }
            return Mathf.Max(1, (int)(ShowedPanel.rect.height / step));
        }

        /// <summary>
        /// The page now scrolled into view: 0 at the top, 1 one panel height further down.
        /// </summary>
        public int GetCurrentIndexOfItemShowed()
        {
            float panelHeight = ShowedPanel.rect.height;
            if (panelHeight <= 0)
            {
                return 0;
            }
            RectTransform listViewRect = ParentList.gameObject.GetComponent<RectTransform>();
            return Mathf.Max(0, (int)(listViewRect.anchoredPosition.y / panelHeight));
        }
    }
}
