/*
 * One leaderboard row, filled from snake_case keys such as user_name and fb_id.
 */
namespace LansaRen.PHPServerConn.Data
{
    public class LeaderboardData
    {
        public int Rank;
        public string UserName;
        public int Win;
        public int Level;
        public int Gem;
        public string FbId;
    }
}
