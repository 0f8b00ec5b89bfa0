/*
 * One leaderboard period; LeaderboardRequest sends its Id as period_id.
 */
namespace LansaRen.PHPServerConn.Data
{
    public class PeriodData
    {
        public int Id;
    }
}
