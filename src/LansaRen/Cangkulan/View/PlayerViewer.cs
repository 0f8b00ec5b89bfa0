/*
 * Fills a seat's name, gem, level and picture widgets from either a model Player or an
 * ActorProperties, showing gems in the short money format.
 */
namespace LansaRen.Cangkulan.View
{
    using LansaRen.Cangkulan.Model;
    using LansaRen.Utility;
    using UnityEngine;
    using UnityEngine.UI;
    public class PlayerViewer : MonoBehaviour
    {
        public Text Name;
        public Text Gem;
        public Text Level;
        [SerializeField]
        private RawImage _profilePicture;

        public void UpdateView(Player p)
        {
            this.Name.text = p.Name;
            this.Gem.text = p.Gem.ToStringMoneyShortFormat();
            // A null picture keeps whatever texture was shown before.
            if (p.ProfilePicture != null)
            {
                _profilePicture.texture = p.ProfilePicture;
            }
            this.Level.text = "Lvl " + p.Level.ToString();

            // The level label is hidden for bots.
            this.Level.gameObject.SetActive(!p.IsBot);
        }

        public void UpdateView(global::Cangkulan.Controller.ActorProperties p)
        {
            this.Name.text = p.ActorName.ToString();
            this.Gem.text = p.Gems.ToStringMoneyShortFormat();
            if (p.ProfilePicture != null)
            {
                _profilePicture.texture = p.ProfilePicture;
            }
            this.Level.text = "Lvl " + p.Level.ToString();

            // Here the level label is shown only when UserID is zero or more.
            this.Level.gameObject.SetActive(p.UserID >= 0);
        }

        /// <summary>
        /// Replaces only the picture; a null texture leaves the old one in place and logs an error.
        /// </summary>
        public void UpdateProfileImage(Texture2D profilePicture)
        {
            if (profilePicture != null)
            {
                _profilePicture.texture = profilePicture;
            }
            else
            {
                Debug.LogError("update profil image fail, profile picture null");
            }
        }
    }
}
