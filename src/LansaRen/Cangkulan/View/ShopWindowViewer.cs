/*
 * Switches between shop tabs. OpenTab shows the chosen tab's content with the active button sprite
 * and resets its scrollbar, while every other tab is hidden and given the inactive sprite.
 * OpenedTab reports the last index that passed the bounds check.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;

    public class ShopWindowViewer : MonoBehaviour
    {
        [SerializeField]
        private TabInfoViewer[] _tabList;
        [SerializeField]
        private Sprite _activeTabColor;
        [SerializeField]
        private Sprite _nontactiveTabColor;
        [SerializeField]
        private int _openedTab = 0;
        [SerializeField]
        private int _tabLength;

        public int OpenedTab { get { return this._openedTab; } }

        public void OpenTab(int index)
        {
            // Recomputed from the array on each call, so any serialized value is overwritten.
            _tabLength = this._tabList.Length;

            if (index < _tabLength)
            {
                this._openedTab = index;
                Debug.Log("open tab " + index);

                TabInfoViewer tab = null;
                for (int i = 0; i < _tabLength; i++)
                {
                    tab = this._tabList[i];
                    if (i == index)
                    {
                        tab.Tab.SetActive(true);
                        tab.ImageButtonTab.sprite = this._activeTabColor;
                        // The scrollbar goes back to 0 every time the tab is opened, even if it
                        // was already open.
                        tab.ScrollBar.value = 0.0f;
                    }
                    else
                    {
                        tab.Tab.SetActive(false);
                        tab.ImageButtonTab.sprite = this._nontactiveTabColor;
                    }
                }
            }
            else
            {
                Debug.LogError("out of bound index tab");
            }
        }
    }
}
