/*
 * Controls the chat window's two tabs, emoticons and quick chat. Opening one tab activates its
 * panel, hides the other and swaps the two button sprites between the active and inactive images.
 * Each time the window is enabled it returns to the emoticon tab with both list holders reset to y
 * = 0.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using LansaRen.Cangkulan.Controller;
    using UnityEngine.UI;

    public class ChatWindowViewer : MonoBehaviour
    {
        public GameObject ChatWindow;
        public GameObject EmotPanel, QuickChatPanel;
        public Image EmotButtonImage;
        public Image QuickChatButtonImage;

        [SerializeField]
        private RectTransform _emotListHolder, _quickChatListHolder;

        [SerializeField]
        private Sprite _activeTab, _deactiveTab;

        private void OnEnable()
        {
            Debug.Log("on enable chat window");
            OpenEmotPanel();
            _emotListHolder.anchoredPosition = new Vector2(_emotListHolder.anchoredPosition.x, 0);
            _quickChatListHolder.anchoredPosition = new Vector2(_quickChatListHolder.anchoredPosition.x, 0);
        }

        public void CloseChatWindow()
        {
            ChatWindow.SetActive(false);
            // Reports the same ChatScreen name used when opening, after the window is hidden.
            CangkulanAnalytics.SendCurrentScreenAnalytics("ChatScreen");
        }

        public void OpenEmotPanel()
        {
            EmotPanel.SetActive(true);
            QuickChatPanel.SetActive(false);
            EmotButtonImage.sprite = _activeTab;
            QuickChatButtonImage.sprite = _deactiveTab;
        }

        public void OpenQuickChatPanel()
        {
            QuickChatPanel.SetActive(true);
            EmotPanel.SetActive(false);
            EmotButtonImage.sprite = _deactiveTab;
            QuickChatButtonImage.sprite = _activeTab;
        }
    }
}
