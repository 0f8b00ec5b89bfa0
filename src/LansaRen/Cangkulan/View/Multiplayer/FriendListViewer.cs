/*
 * Holds the widgets of one friend list row: a picture, a name, online and offline markers and an
 * invite button. It exposes them through read-only properties so another class can fill the row.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using UnityEngine;
    using UnityEngine.UI;

    public class FriendListViewer : MonoBehaviour
    {
        [SerializeField]
        private RawImage _profilPicture;

        [SerializeField]
        private Text _name;

        [SerializeField]
        private GameObject _online;

        [SerializeField]
        private GameObject _offline;

        [SerializeField]
        private Button _inviteButton;

        public RawImage ProfilPicture {
            get
            {
                return _profilPicture;
            }
        }

        public Text Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Online and Offline are separate objects, so the caller sets the active state of each
        /// one.
        /// </summary>
        public GameObject Online
        {
            get
            {
                return _online;
            }
        }

        public GameObject Offline
        {
            get
            {
                return _offline;
            }
        }

        public Button InviteButton
        {
            get
            {
                return _inviteButton;
            }
        }
    }
}
