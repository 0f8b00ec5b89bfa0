/*
 * Shows a persistent instruction canvas with a row of tabs, where opening one tab hides all the
 * others, and reports screen views to analytics when the canvas opens or closes. Awake checks the
 * serialized tab list once and caches its length. OpenTab relies on that result and does nothing
 * if any tab entry is incomplete. OnLevelWasLoaded moves the canvas to the new main camera, sets
 * its sort order for that scene and records the scene index. CloseInstructionWindow later maps
 * that index to the screen name it reports.
 */
using LansaRen.Cangkulan.Controller;
using LansaRen.Cangkulan.View;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller
{
    public class InstructionManager : MonoBehaviour
    {
        #region DEKLARASI VARIABEL
        [SerializeField]
        private Canvas _canvasScreen;

        [SerializeField]
        private TabInfoViewer[] _tabList;

        [SerializeField]
        private Image[] _titleList;

        [SerializeField]
        private Sprite _activeTabColor;

        [SerializeField]
        private Sprite _nontactiveTabColor;

        /// <summary>
        /// Set by CheckTabAlreadyDefined in Awake; while it is false, OpenTab ignores every call.
        /// </summary>
        [SerializeField]
        private bool _isTabAlreadyDefine;

        /// <summary>
        /// Copied from _tabList.Length only when the check passes. It bounds the loop in OpenTab,
        /// so _titleList must hold at least this many images, paired with the tabs by index.
        /// </summary>
        [SerializeField]
        private int _tabLength;

        /// <summary>
        /// Scene index from the last OnLevelWasLoaded. It stays 0 until a scene load is reported,
        /// and while it is 0, closing the window sends no screen event.
        /// </summary>
        private int _currentLevel;

        private static InstructionManager _instance;

        public static InstructionManager Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion



        private void Awake()
        {
            DontDestroyOnLoad(this);
            // Only the first instance becomes Instance; a later one still runs the rest of Awake
            // but cannot be reached through Instance.
            if (_instance == null)
            {
                _instance = this;
            }
            CheckTabAlreadyDefined();
            // The canvas starts hidden, and OpenInstructionWindow is what shows it.
            _canvasScreen.gameObject.SetActive(false);
        }

        private void OnLevelWasLoaded(int level)
        {
            CameraCanvasManager.SetCameraCanvas(_canvasScreen, Camera.main);

            // Sort order 2 in scene 1 and 8 in scenes 2 and 3 keeps this canvas below the
            // notification canvases, which use 3 and 10 in those scenes. Other scenes keep the
            // previous order.
            if (level == 1)
            {
                _canvasScreen.sortingOrder = 2;
            }
            else if (level == 2 || level == 3)
            {
                _canvasScreen.sortingOrder = 8;
            }

            this._currentLevel = level;
        }

        private void CheckTabAlreadyDefined()
        {
            // Assume the tabs are valid, then clear the flag when an entry is null or lacks its
            // button image, scroll bar or tab object.
            _isTabAlreadyDefine = true;

            if (_tabList != null)
            {
                int tabLength = _tabList.Length;

                foreach (TabInfoViewer tabViewer in _tabList)
                {
                    if (tabViewer != null)
                    {
                        if (tabViewer.ImageButtonTab == null || tabViewer.ScrollBar == null || tabViewer.Tab == null)
                        {
                            _isTabAlreadyDefine = false;
                            break;
                        }
                    }
                    else
                    {
                        _isTabAlreadyDefine = false;
                    }

                }

                // If the check fails, _tabLength keeps its earlier value, but OpenTab tests the
                // flag first, so that value is not used.
                if (_isTabAlreadyDefine)
                {
                    _tabLength = tabLength;
                }
            }
            else
            {
                _isTabAlreadyDefine = false;
            }
        }

        public void OpenTab(int index)
        {
            if (_isTabAlreadyDefine)
            {
                // Example: with 3 tabs, index 3 logs an error and changes nothing.
                if (index < this._tabLength)
                {
                    Debug.Log("open tab " + index);
                    TabInfoViewer tabViewer;

                    for (int i = 0; i < _tabLength; i++)
                    {
                        tabViewer = _tabList[i];
                        if (i == index)
                        {
                            _titleList[i].enabled = true;
                            tabViewer.Tab.SetActive(true);
                            tabViewer.ImageButtonTab.sprite = _activeTabColor;
                            // The scroll position is reset each time a tab is opened, so the tab
                            // does not keep the place the user left it at.
                            tabViewer.ScrollBar.value = 1;
                        }
                        else
                        {
                            _titleList[i].enabled = false;
                            tabViewer.Tab.SetActive(false);
                            tabViewer.ImageButtonTab.sprite = _nontactiveTabColor;
                        }
                    }
                }
                else
                {
                    Debug.LogError("out of bound index tab");
                }

            }
        }

        public void OpenInstructionWindow()
        {
            // The window always opens on the first tab, so reopening it does not return to the
            // last tab viewed.
            OpenTab(0);
            _canvasScreen.gameObject.SetActive(true);

            CangkulanAnalytics.SendCurrentScreenAnalytics("TutorialScreen");
        }

        public void CloseInstructionWindow()
        {
            _canvasScreen.gameObject.SetActive(false);

            // Reports the screen underneath: 1 is the main menu, 2 single player and 3
            // multiplayer. Any other scene index sends nothing.
            if (_currentLevel == 1)
            {
                CangkulanAnalytics.SendCurrentScreenAnalytics("MainMenuScreen");
            }
            else if (_currentLevel == 2)
            {
                CangkulanAnalytics.SendCurrentScreenAnalytics("SinglePlayerScreen");
            }
            else if (_currentLevel == 3)
            {
                CangkulanAnalytics.SendCurrentScreenAnalytics("MultiPlayerScreen");
            }
        }
    }
}
