/*
 * Holds public references to one room entry's status image, texts and join button, for other code
 * to fill.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using UnityEngine;
    using UnityEngine.UI;

    public class RoomViewer : UnityEngine.MonoBehaviour
    {
        public Image Status;
        public Text RoomName;
        public Text LimitPlayer;
        public Text Gem;
        public Text JoinText;
        public Button Join;
    }
}
