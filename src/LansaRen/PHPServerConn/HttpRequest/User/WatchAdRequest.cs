/*
 * Reports a watched ad. The result's CurrentGem comes from current_gem, and a failure reaches the
 * handler with IsSuccess false and its ErrorCode.
 */
using System;
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.User
{
    public class WatchAdActionResult : ActionResult
    {
        public int CurrentGem;
    }

    public class WatchAdRequest : BaseRequest
    {
        public Action<WatchAdActionResult> OnWatchAdRequestComplete;

        public void SendRequest()
        {
            PostResult(Setting.watchAdPath, OnWatchAdRequestComplete);
        }
    }
}
