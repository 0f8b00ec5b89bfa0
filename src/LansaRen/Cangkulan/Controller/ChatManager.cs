/*
 * Passes typed chat text to the assignable send handler, then clears the input field and closes
 * the chat window; empty text is only logged and the window stays open.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaRen.Cangkulan.View;

namespace LansaRen.Cangkulan.Controller
{
    public class ChatManager : MonoBehaviour
    {
        public InputField MessageField;
        public SendChatHandler SendChatAction;
        public ChatWindowViewer ChatWindow;

        public void CloseChatWindow()
        {            
            MessageField.text = string.Empty;
            ChatWindow.CloseChatWindow();
        }

        public void SendChat()
        {
            if (!string.IsNullOrEmpty(MessageField.text))
            {
                Debug.Log("send chat");
                // The handler runs before the field is cleared, so it gets the typed text.
                SendChatAction(MessageField.text);
                MessageField.text = string.Empty;
                CloseChatWindow();
            }
            else
                Debug.Log("message empty");
        }
    }
}
