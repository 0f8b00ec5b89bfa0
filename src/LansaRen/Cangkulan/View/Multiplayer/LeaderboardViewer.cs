/*
 * Holds the widgets of one leaderboard row (rank, picture, name, wins, level and gems) and exposes
 * each through a read-only property so another class can write its values.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LeaderboardViewer : MonoBehaviour
    {
        [SerializeField]
        private Text _rank;

        [SerializeField]
        private RawImage _profilePicture;

        [SerializeField]
        private Text _name;

        [SerializeField]
        private Text _wins;

        [SerializeField]
        private Text _level;

        [SerializeField]
        private Text _gems;

        /// <summary>
        /// Each property returns the UI component itself, so callers change the shown text or
        /// texture directly instead of passing values here.
        /// </summary>
        public Text Rank
        {
            get
            {
                return _rank;
            }
        }

        public RawImage ProfilePicture
        {
            get
            {
                return _profilePicture;
            }
        }

        public Text Name
        {
            get
            {
                return _name;
            }
        }

        public Text Wins
        {
            get
            {
                return _wins;
            }
        }

        public Text Level
        {
            get
            {
                return _level;
            }
        }

        public Text Gems
        {
            get
            {
                return _gems;
            }
        }
    }
}
