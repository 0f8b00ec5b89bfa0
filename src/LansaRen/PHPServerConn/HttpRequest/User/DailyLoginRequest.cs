/*
 * Claims the daily login, sending only the session fields. The result's DayCount is read from
 * day_count. A failure still reaches the handler, as a result with IsSuccess false and its
 * ErrorCode.
 */
using System;
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.User
{
    public class DailyLoginActionResult : ActionResult
    {
        /// <summary>
        /// Index of today in the login streak, from 0.
        /// </summary>
        public int DayCount;
    }

    public class DailyLoginRequest : BaseRequest
    {
        public Action<DailyLoginActionResult> OnDailyLoginRequestComplete;

        public void SendRequest()
        {
            PostResult(Setting.dailyLoginPath, OnDailyLoginRequestComplete);
        }
    }
}
