/*
 * Lays out equally sized list items in wrapping rows and grows the parent list to fit them, and
 * formats integers as comma-grouped money strings. The grid generator keeps row width and total
 * height across calls. Items must therefore come in order from index 0, with the last one flagged
 * as end data.
 */
using System.Globalization;
using UnityEngine;

namespace LansaRen.Utility
{
    public class ListViewVerticalGridGenerator : MonoBehaviour
    {
        public Transform ParentList;
        public UnityEngine.UI.GridLayoutGroup Layout;

        private float _width;
        private float _currentWidth;
        private float _totalHeight;
        private float _addHeight;
        private float _addWidth;
        private float _spacingY;
        private float _spacingX;
        private bool _isNewLine = true;

        public void GenerateList(int index, GameObject view, bool isEndData)
        {
            view.transform.SetParent(ParentList, false);

            RectTransform _viewRect = view.GetComponent<RectTransform>();

            // The first item fixes the cell size for every later item, and container width,
            // spacing and vertical padding are read once here.
            if(index == 0)
            {
                _addHeight = _viewRect.rect.height;
                _addWidth = _viewRect.rect.width;

                RectTransform _listViewRect = ParentList.gameObject.GetComponent<RectTransform>();
                _width = _listViewRect.rect.width;
                _spacingY = Layout.spacing.y;
                _spacingX = Layout.spacing.x;
                _totalHeight = Layout.padding.top + Layout.padding.bottom;
                Debug.Log("width : " + _width);
            }

            // Wraps when spacing plus another item would overflow. For example, with width 500,
            // item 150 and spacing 20, rows fill to 150, 320 and 490, then 660 wraps. Each row
            // adds spacing plus item height, so 3 rows of 100 with spacing 5 and padding 10+10
            // total 335.
            if(_currentWidth + _spacingX + _addWidth > _width || index == 0)
            {
                Debug.Log("total y : " + _totalHeight + ", margin y : " + _spacingY + ", add height : " + _addHeight);
                _totalHeight = _totalHeight + _spacingY + _addHeight;
                _isNewLine = true;
                _currentWidth = 0;
            }

            // The first item in a row adds no leading spacing.
            if(_isNewLine)
            {
                _currentWidth = _currentWidth + _addWidth;
                _isNewLine = false;
            }
            else
            {
                _currentWidth = _currentWidth + (_addWidth + _spacingX);
            }

            if(isEndData)
            {
                RectTransform _listViewRect = ParentList.gameObject.GetComponent<RectTransform>();
                Debug.Log("end data");
                // Only grows the list, never shrinks it, and moves it back to y 0.
                if(_listViewRect.rect.height < _totalHeight)
                {
                    Debug.Log("add height " + _totalHeight);
                    _listViewRect.sizeDelta = new Vector2(_listViewRect.rect.width, _totalHeight);
                    _listViewRect.anchoredPosition = new Vector2(_listViewRect.anchoredPosition.x, 0);
                }
            }
        }
    }

    public static class NumberFormatManager
    {
        /// <summary>
        /// Groups thousands with commas, so 1234567 gives "1,234,567"; zero and negatives return
        /// "0".
        /// </summary>
        public static string ToStringMoneyFormat(int value)
        {
            if (value > 0)
                return value.ToString("#,#", CultureInfo.InvariantCulture);
            else
                return "0";
        }

        /// <summary>
        /// Truncates to whole millions or billions with a suffix, so 3450000 gives "3M" and
        /// 2000000000 gives "2B". Values below a million, including negatives, use the plain
        /// format.
        /// </summary>
        public static string ToStringMoneyShortFormat(this int value)
        {
            if((value)/1000000000000 > 0)//trillion
            {
                int _val = (int) (value/1000000000000);
                return ToStringMoneyFormat(_val) + "T";
            }
            else if((value)/1000000000 > 0)//billion
            {
                int _val = (int) value/1000000000;
                return ToStringMoneyFormat(_val) + "B";
            }
            else if((value)/1000000 > 0)//million
            {
                int _val = (int) value/1000000;
                return ToStringMoneyFormat(_val) + "M";
            }
            else
                return ToStringMoneyFormat(value);
        }
    }
}
