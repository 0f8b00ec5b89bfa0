/*
 * At Start, builds one clickable image per emoticon in the shared ChatLibrary and hands each one
 * to the grid generator. Clicking an emoticon closes the chat window, passes its index to the send
 * handler and plays a tap sound.
 */
using LansaRen.Cangkulan.View;
using LansaRen.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller
{
    public class EmoticonManager : MonoBehaviour
    {
        public ChatLibrary Library;
        public GameObject EmoticonPrefab;

        public ListViewVerticalGridGenerator ViewGenerator;
        public SendEmoticonHandler SendEmoticonAction;
        public ChatWindowViewer ChatWindow;

        private void Start()
        {
            Library = ChatLibrary.Instance;
            GenerateEmoticon();
        }

        private void GenerateEmoticon()
        {
            int totalEmot = Library.EmotCodes.Count;
            for (int i = 0; i < totalEmot; i++)
            {
                GameObject newEmot = Instantiate(EmoticonPrefab);                
                newEmot.GetComponent<Image>().sprite = Library.EmotCodes[i].Emoticon;

                SetEmotionListener(newEmot.GetComponent<Button>(), i);

                // The last argument is true only for the final emoticon, e.g. i == 4 when there
                // are 5.
                ViewGenerator.GenerateList(i, newEmot, (i == totalEmot - 1));
            }
        }

        private void SendEmoticion(int index)
        {
            Debug.Log("send emot " + index);
            ChatWindow.CloseChatWindow();
            SendEmoticonAction(index);
        }

        public void SetEmotionListener(Button b, int index)
        {
            // The lambda captures the method's own index parameter, so each button keeps its own
            // fixed value.
            b.onClick.AddListener(() =>
            {
                SendEmoticion(index);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }
    }
}
