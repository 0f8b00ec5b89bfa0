/*
 * Requests a leaderboard for a period id, either for all players or for a Facebook id and its
 * friends. Each answer deserializes into a LeaderboardActionResult with IsSuccess true. Failures
 * go to OnRequestErrorEvent rather than to the handler.
 */
using System;
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.Data;

namespace LansaRen.PHPServerConn.HttpRequest.Event
{
    public class LeaderboardRequest : BaseRequest
    {
        public Action<LeaderboardActionResult> OnLeaderBoardRequestComplete;

        public void SendRequest(int periodId)
        {
            // The handler is read when SendRequest is called, so setting it afterwards does not
            // affect this request. A null handler means the answer is dropped.
            Post(Setting.leaderboardPath, Result<LeaderboardActionResult>, OnLeaderBoardRequestComplete,
                "period_id", periodId.ToString());
        }
    }

    /// <summary>
    /// The board of the player and the player's Facebook friends.
    /// </summary>
    public class LeaderboardFBRequest : BaseRequest
    {
        public Action<LeaderboardActionResult> OnLeaderBoardFBRequestComplete;

        public void SendRequest(string fbId, int periodId)
        {
            Post(Setting.leaderboardFBPath, Result<LeaderboardActionResult>, OnLeaderBoardFBRequestComplete,
                "fb_id", fbId, "period_id", periodId.ToString());
        }
    }
}
