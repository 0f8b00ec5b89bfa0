/*
 * Plain data holder for one player's game result: name, gem count, gem bonus, experience, winning
 * streak and profile picture. The setters store values as given, with no range checks.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public class GameResultData
    {
        private string _name;
        private int _gem;
        private int _gemBonus;
        private int _exp;
        private int _winningStreak;
        private Texture2D _profilePicture;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Gem
        {
            get { return _gem; }
            set { _gem = value; }
        }

        public int GemBonus
        {
            get { return _gemBonus; }
            set { _gemBonus = value; }
        }

        public int Exp
        {
            get { return _exp; }
            set { _exp = value; }
        }

        public int WinningStreak
        {
            get { return _winningStreak; }
            set { _winningStreak = value; }
        }

        public Texture2D ProfilePicture
        {
            get { return _profilePicture; }
            set { _profilePicture = value; }
        }

        /// <summary>
        /// A null ProfilePicture or Name prints as empty text in string.Format. A texture prints
        /// through its own ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[GameResultData: Name={0}, Gem={1}, GemBonus={2}, Exp={3}, WinningStreak={4}, ProfilePicture={5}]", Name, Gem, GemBonus, Exp, WinningStreak, ProfilePicture);
        }
    }
}
