/*
 * Requests the leaderboard periods, sending only the session fields. The answer's list fills
 * LeaderboardPeriodActionResult, and a failure goes to OnRequestErrorEvent.
 */
using System;
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.Data;

namespace LansaRen.PHPServerConn.HttpRequest.Event
{
    public class PeriodListRequest : BaseRequest
    {
        public Action<LeaderboardPeriodActionResult> OnPeriodListRequestComplete;

        public void SendRequest()
        {
            Post(Setting.periodListPath, Result<LeaderboardPeriodActionResult>, OnPeriodListRequestComplete);
        }
    }
}
