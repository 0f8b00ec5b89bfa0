/*
 * Plain data holder for one leaderboard row: rank, profile picture, name, wins, level, gems and an
 * FBID. ToString labels the wins value as score and leaves out level, gems and the picture.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public class LeaderboardItem
    {
        /// <summary>
        /// Stored as given; nothing here keeps ranks unique or in order across rows.
        /// </summary>
        private int _rank;
        private Texture2D _profilePicture;
        private string _name;
        private int _wins;
        private int _level;
        private int _gems;
        private string _fBID;

        public int Rank
        {
            get { return _rank; }
            set { _rank = value; }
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

        public int Wins
        {
            get { return _wins; }
            set { _wins = value; }
        }

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public int Gems
        {
            get { return _gems; }
            set { _gems = value; }
        }

        public string FBID
        {
            get { return _fBID; }
            set { _fBID = value; }
        }

        public override string ToString()
        {
            return "rank " + _rank + ", name : " + _name + ", score : " + _wins + ", fbid : " + _fBID;
        }
    }

}
