/*
 * Builds the quick-chat list once, at Start. Each phrase of the chat library gets a button made
 * from the prefab, labeled with the phrase's text and placed by the list generator. A tap closes
 * the chat window, passes the phrase's index to the send handler and plays the tap sound.
 */
using LansaRen.Cangkulan.View;
using LansaRen.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Builds one button per quick-chat phrase of ChatLibrary; its index is what gets sent.
    /// </summary>
    public class QuickChatManager : MonoBehaviour
    {
        public ChatLibrary Library;
        public GameObject QuickChatPrefab;

        public ListViewVerticalGenerator ViewGenerator;
        public SendQuickChatHandler SendQuickChatAction;
        public ChatWindowViewer ChatWindow;

        private void Start()
        {
            // This replaces any value set in the inspector, so ChatLibrary.Instance must exist
            // before this Start runs.
            Library = ChatLibrary.Instance;
            GenerateQuickChat();
        }

        private void GenerateQuickChat()
        {
            int totalQuickChat = Library.QuickChatCodes.Count;
            for (int i = 0; i < totalQuickChat; i++)
            {
                GameObject newQuickChat = Instantiate(QuickChatPrefab);
                newQuickChat.GetComponentInChildren<Text>().text = Library.QuickChatCodes[i].QuickChat;

                SetQuickChatListener(newQuickChat.GetComponent<Button>(), i);

                // The last argument is true only for the final phrase, for example index 4 of 5.
                ViewGenerator.GenerateList(i, newQuickChat, (i == totalQuickChat - 1));
            }
        }

        private void SendQuickChat(int index)
        {
            ChatWindow.CloseChatWindow();
            SendQuickChatAction(index);
        }

        private void SetQuickChatListener(Button b, int index)
        {
            // index is a parameter of this method, so each button's lambda keeps its own value
            // rather than the loop's shared i.
            b.onClick.AddListener(() =>
            {
                SendQuickChat(index);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }
    }
}
