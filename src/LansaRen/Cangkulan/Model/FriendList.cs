/*
 * Plain data holder for one friend entry: an FbId, a profile picture texture, a name and an online
 * flag, with ToString for logging.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public class FriendList
    {
        private string _fbId;
        private Texture2D _profilePicture;
        private string _name;
        private bool _isOnline;

        public string FbId
        {
            get { return _fbId; }
            set { _fbId = value; }
        }

        public Texture2D ProfilePicture
        {
            get { return _profilePicture; }
            set { _profilePicture = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set { _isOnline = value; }
        }

        /// <summary>
        /// Null strings print as empty text in the concatenation, and the flag prints as True or
        /// False.
        /// </summary>
        public override string ToString()
        {
            return "fb id : " + FbId + ", name : " + Name + ", status : " + IsOnline;
        }
    }
}
