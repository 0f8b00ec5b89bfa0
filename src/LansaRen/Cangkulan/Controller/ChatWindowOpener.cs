/*
 * Opens the chat window from a UI event, sending a ChatScreen analytics report before activating
 * the window object.
 */
using LansaRen.Cangkulan.View;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller
{
    public class ChatWindowOpener : MonoBehaviour
    {
        public GameObject ChatWindow;

        public void OpenChatWindow()
        {
            CangkulanAnalytics.SendCurrentScreenAnalytics("ChatScreen");
            ChatWindow.SetActive(true);
        }
    }
}
