/*
 * Defines the reward system's server calls and the result types their replies are read into. Each
 * request class holds one completion delegate that its owner sets before sending. SendRequest
 * passes that delegate, a path from RewardPath and alternating field names and values to
 * PostReward, which puts the game id and key pairs in front and hands everything to PostResult.
 * Each request is tied to its result type through PostReward's type argument.
 */
using System;
using LansaRen.PHPServerConn.Base;
using SellaVan.PHPServerConn.Base;
using SellaVan.PHPServerConn.Data;

namespace SellaVan.PHPServerConn.HttpRequest.RewardSystem.Reward
{
    /// <summary>
    /// RewardSystemManager treats a Rewards array shorter than its page size, or a null one, as the
    /// end of the list.
    /// </summary>
    public class RewardListActionResult : ActionResult
    {
        public string PointLabel;
        public RewardData[] Rewards;
    }

    /// <summary>
    /// RewardSystemManager counts a claim as failed when either IsSuccess or Vaild is false, and
    /// then logs Status.
    /// </summary>
    public class ClaimRewardActionResult : ActionResult
    {
        public bool Vaild;
        public string Status;
    }

    /// <summary>
    /// Adsvideo is the unit id that RewardSystemManager passes to Advertisement.Show.
    /// </summary>
    public class AdsVideoActionResult : ActionResult
    {
        public string Adsvideo;
    }

    /// <summary>
    /// Adsinterstitial is the unit id that RewardSystemManager sets as the GoogleMobileAd
    /// interstitial unit.
    /// </summary>
    public class AdsInterstitialActionResult : ActionResult
    {
        public string Adsinterstitial;
    }

    /// <summary>
    /// Paths of the reward system on the game's server.
    /// </summary>
    internal static class RewardPath
    {
        public const string Init = "/api/reward_system/init";
        public const string List = "/api/reward_system/reward_list";
        public const string Claim = "/api/reward_system/claim";
        public const string AdsVideo = "/api/reward_system/ads_video";
        public const string AdsInterstitial = "/api/reward_system/ads_interstitial";
    }

    /// <summary>
    /// A page of rewards; availableOnly leaves out the ones the player cannot claim now.
    /// </summary>
    public class GetRewardListRequest : RewardBaseRequest
    {
        /// <summary>
        /// Set this before SendRequest, because the delegate's value is read when the request is
        /// sent; assigning it later does not affect a send already made.
        /// </summary>
        public Action<RewardListActionResult> OnGetRewardsRequestComplete;

        public void SendRequest(int offset, int limit, bool availableOnly)
        {
            // Example: offset 10, limit 10 and availableOnly true send game_id, game_key, then
            // offset=10, limit=10 and available_only=1, in that order.
            PostReward(RewardPath.List, OnGetRewardsRequestComplete,
                "offset", offset.ToString(), "limit", limit.ToString(), "available_only", availableOnly ? "1" : "0");
        }
    }

    /// <summary>
    /// status 1: the ad was watched to the end; anything else claims nothing.
    /// </summary>
    public class ClaimRewardRequest : RewardBaseRequest
    {
        public Action<ClaimRewardActionResult> OnClaimRewardRequestComplete;

        public void SendRequest(int rewardId, int adsId, int status)
        {
            // rewardId and adsId come from the reward being claimed; RewardSystemManager sends
            // status 1 in both places it calls this.
            PostReward(RewardPath.Claim, OnClaimRewardRequestComplete,
                "reward_id", rewardId.ToString(), "ads_id", adsId.ToString(), "status", status.ToString());
        }
    }

    public class GetAdsVideoRequest : RewardBaseRequest
    {
        public Action<AdsVideoActionResult> OnGetAdsVideoRequestComplete;

        public void SendRequest(int adsId)
        {
            // adsId is the reward's AdsId, and the reply's Adsvideo field is read as the unit to
            // show.
            PostReward(RewardPath.AdsVideo, OnGetAdsVideoRequestComplete, "ads_id", adsId.ToString());
        }
    }

    public class GetAdsInterstitialRequest : RewardBaseRequest
    {
        public Action<AdsInterstitialActionResult> OnGetAdsInterstitialRequestComplete;

        public void SendRequest(int adsId)
        {
            PostReward(RewardPath.AdsInterstitial, OnGetAdsInterstitialRequestComplete, "ads_id", adsId.ToString());
        }
    }

    /// <summary>
    /// Joins the player's session to the reward system (PHPServerManager.Init).
    /// </summary>
    internal class InitRewardSystemRequest : RewardBaseRequest
    {
        /// <summary>
        /// Uses the plain ActionResult, so PHPServerManager reads only IsSuccess and ErrorCode from
        /// the reply.
        /// </summary>
        public Action<ActionResult> OnInitComplete;

        public void SendRequest()
        {
            // No extra fields are given, so params yields an empty array and PostReward sends only
            // the game id and key pairs.
            PostReward(RewardPath.Init, OnInitComplete);
        }
    }
}
