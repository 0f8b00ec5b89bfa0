using System;
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.User
{
    /// <summary>
    /// Gem amounts granted since the last call; the server credits them and sends each once.
    /// </summary>
    public class GetRewardActionResult : ActionResult
    {
        public int[] RewardList;
    }

    public class GetRewardRequest : BaseRequest
    {
        public Action<GetRewardActionResult> OnClaimRewardRequestComplete;

        public void SendRequest()
        {
            PostResult(Setting.getRewards, OnClaimRewardRequestComplete);
        }
    }
}
