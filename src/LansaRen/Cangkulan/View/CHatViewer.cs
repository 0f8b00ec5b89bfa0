/*
 * Shows a chat bubble for a limited time: one coroutine overload puts a text message in ChatPanel,
 * the other a sprite in ChatEmotPanel, each hiding, refilling and reshowing its own panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.View
{
    public class ChatViewer : MonoBehaviour
    {
        public GameObject ChatPanel, ChatEmotPanel;
        public Text chatText;
        public Image chatImage;

        public void Awake()
        {
            if(ChatPanel != null)
                ChatPanel.SetActive(false);
        }

        /// <summary>
        /// Must be run through StartCoroutine; the panel stays hidden for 0.5 seconds, then shows
        /// the new content for 3 seconds before hiding again.
        /// </summary>
        public IEnumerator ShowChat(string message)
        {
            ChatPanel.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            chatText.text = message;
            ChatPanel.SetActive(true);
            yield return new WaitForSeconds(3);
            ChatPanel.SetActive(false);
        }

        public IEnumerator ShowChat(Sprite message)
        {
            ChatEmotPanel.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            chatImage.sprite = message;
            ChatEmotPanel.SetActive(true);
            yield return new WaitForSeconds(3);
            ChatEmotPanel.SetActive(false);
        }
    }
}
