/*
 * Creates one instance of each reward request in Awake and routes their replies: list pages go
 * into _rewards, ad unit ids into _adsUnit, and claim replies into a warning log. _claiming links
 * StartClaim to the later ad and claim callbacks, so DoClaim needs an earlier StartClaim, and a
 * second StartClaim replaces the first. Videos are shown through Unity Ads and interstitials
 * through GoogleMobileAd. Its static events are subscribed on each interstitial DoClaim and
 * removed when the ad closes or fails to load.
 */
using System;
using System.Collections.Generic;
using SellaVan.Core.Util;
using SellaVan.PHPServerConn.Data;
using SellaVan.PHPServerConn.HttpRequest.RewardSystem.Reward;
using UnityEngine;
using UnityEngine.Advertisements;

namespace SellaVan.PHPServerConn.Manager
{
    /// <summary>
    /// Loads the reward list page by page and claims a reward: StartClaim fetches the reward's ad,
    /// DoClaim shows it and, once it has been watched, sends the claim. The gems arrive later
    /// through the game's get-rewards request.
    /// </summary>
    public class RewardSystemManager : SingletonX<RewardSystemManager>
    {
        /// <summary>
        /// Sent as the page limit; a page that comes back with exactly 10 rewards means more may
        /// follow.
        /// </summary>
        private const int PageSize = 10;

        public delegate void RewardFailedHandler(int type, int errorCode);

        public event Action OnRewardsUpdated;
        public event Action OnRewardReadyToClaim;
        public event RewardFailedHandler OnRewardFailedToClaim;
        public event Action OnInterstitialClosed;
        public event Action OnVideoEnded;

        public int UserId { get; set; }
        public bool HasMoreData { get; private set; } = true;
        /// <summary>
        /// Returns a new array on each read, but the RewardData objects in it are the same ones the
        /// list holds.
        /// </summary>
        public RewardData[] Rewards { get { return _rewards.ToArray(); } }

        private readonly List<RewardData> _rewards = new List<RewardData>();
        private GetRewardListRequest _listRequest;
        private ClaimRewardRequest _claimRequest;
        private GetAdsVideoRequest _videoRequest;
        private GetAdsInterstitialRequest _interstitialRequest;
        /// <summary>
        /// The reward from the last StartClaim, read by DoClaim, by the ad callbacks and by Failed.
        /// </summary>
        private RewardData _claiming;
        /// <summary>
        /// Unit id from the last successful ads reply; DoClaim shows this unit.
        /// </summary>
        private string _adsUnit;

        protected RewardSystemManager()
        {
        }

        /// <summary>
        /// Each request is built once and reused; both ad replies go to the same OnAdsData, each
        /// passing its own unit-id field.
        /// </summary>
        private void Awake()
        {
            _listRequest = new GetRewardListRequest();
            _listRequest.OnGetRewardsRequestComplete = OnGetRewardsRequestComplete;
            _claimRequest = new ClaimRewardRequest();
            _claimRequest.OnClaimRewardRequestComplete = OnClaimRewardRequestComplete;
            _videoRequest = new GetAdsVideoRequest();
            _videoRequest.OnGetAdsVideoRequestComplete = r => OnAdsData(r.IsSuccess, r.ErrorCode, r.Adsvideo);
            _interstitialRequest = new GetAdsInterstitialRequest();
            _interstitialRequest.OnGetAdsInterstitialRequestComplete = r => OnAdsData(r.IsSuccess, r.ErrorCode, r.Adsinterstitial);
        }

        /// <summary>
        /// Resets local state only; a page request already in flight still appends its rewards when
        /// it returns.
        /// </summary>
        public void ClearList()
        {
            _rewards.Clear();
            HasMoreData = true;
        }

        public void GetMoreRewards()
        {
            // The offset is the number of rewards already held. For example, after two full pages
            // (20 rewards) the request asks for offset 20, limit 10, and only rewards that are
            // available now.
            _listRequest.SendRequest(_rewards.Count, PageSize, true);
        }

        private void OnGetRewardsRequestComplete(RewardListActionResult result)
        {
            if (result.IsSuccess && result.Rewards != null)
            {
                _rewards.AddRange(result.Rewards);
                // Example: a page of 10 rewards triggers the next page at once, while a page of 7
                // ends the list. A total that is an exact multiple of 10 costs one more request,
                // which comes back empty.
                HasMoreData = result.Rewards.Length == PageSize;
            }
            else
            {
                Debug.LogWarning("reward list error : " + result.ErrorCode);
                // A failure, or a success with no Rewards array, ends paging; the rewards gathered
                // so far are kept.
                HasMoreData = false;
            }

            // Raised after every page and after a failure; HasMoreData tells a listener whether
            // more pages are coming.
            if (OnRewardsUpdated != null) OnRewardsUpdated();
            // The list is shown once every page is in, so the next page follows at once.
            if (HasMoreData) GetMoreRewards();
        }

        public void StartClaim(RewardData reward)
        {
            // Stored before the request so that OnAdsData and the later ad callbacks know which
            // reward is being claimed.
            _claiming = reward;
            // Any type other than Video, which here means Interstitial, goes to the interstitial
            // request.
            if (reward.Type == RewardData.RewardType.Video)
                _videoRequest.SendRequest(reward.AdsId);
            else
                _interstitialRequest.SendRequest(reward.AdsId);
        }

        private void OnAdsData(bool isSuccess, int errorCode, string adsUnit)
        {
            if (isSuccess)
            {
                // The unit is only stored here; nothing is shown until DoClaim is called.
                _adsUnit = adsUnit;
                if (OnRewardReadyToClaim != null) OnRewardReadyToClaim();
            }
            else
            {
                // The server's error code is passed on together with the reward type as an int (0
                // for video, 1 for interstitial).
                Failed(errorCode);
            }
        }

        public void DoClaim()
        {
            if (_claiming.Type == RewardData.RewardType.Video)
            {
                ShowOptions options = new ShowOptions();
                // Only a Finished result sends the claim; Skipped or Failed reports a failure with
                // code 0.
                options.resultCallback = OnVideoResult;
                Advertisement.Show(_adsUnit, options);
            }
            else
            {
                // These handlers are added for this claim only and are removed in
                // RemoveInterstitialHandlers when the ad closes or fails to load.
                GoogleMobileAd.OnInterstitialLoaded += OnInterstitialLoaded;
                GoogleMobileAd.OnInterstitialFailedLoading += OnInterstitialFailedLoading;
                GoogleMobileAd.OnInterstitialClosed += OnInterstitialAdClosed;
                // The same unit id is given for Android and iOS, with an empty one for the third
                // platform.
                GoogleMobileAd.SetInterstisialsUnitID(_adsUnit, _adsUnit, string.Empty);
                GoogleMobileAd.LoadInterstitialAd();
            }
        }

        private void OnVideoResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                // Status 1 is sent only after a finished video; no gems are added here.
                _claimRequest.SendRequest(_claiming.Id, _claiming.AdsId, 1);
                // Raised without waiting for the claim reply, so it does not mean the claim
                // succeeded.
                if (OnVideoEnded != null) OnVideoEnded();
            }
            else
            {
                Failed(0);
            }
        }

        private void OnInterstitialLoaded()
        {
            // The ad is shown as soon as it loads; the claim waits for it to close.
            GoogleMobileAd.ShowInterstitialAd();
        }

        private void OnInterstitialFailedLoading()
        {
            // Handlers are removed before the failure is reported, so a retry subscribes them once
            // again instead of twice.
            RemoveInterstitialHandlers();
            Failed(0);
        }

        private void OnInterstitialAdClosed()
        {
            RemoveInterstitialHandlers();
            // An interstitial counts as watched once it closes, whatever time was spent on it, so
            // status 1 is sent.
            _claimRequest.SendRequest(_claiming.Id, _claiming.AdsId, 1);
            if (OnInterstitialClosed != null) OnInterstitialClosed();
        }

        private void RemoveInterstitialHandlers()
        {
            GoogleMobileAd.OnInterstitialLoaded -= OnInterstitialLoaded;
            GoogleMobileAd.OnInterstitialFailedLoading -= OnInterstitialFailedLoading;
            GoogleMobileAd.OnInterstitialClosed -= OnInterstitialAdClosed;
        }

        private void OnClaimRewardRequestComplete(ClaimRewardActionResult result)
        {
            // A failed claim is only logged; no event is raised for it.
            if (!result.IsSuccess || !result.Vaild)
            {
                Debug.LogWarning("claim reward error : " + result.ErrorCode + ", " + result.Status);
            }
        }

        private void Failed(int errorCode)
        {
            // The type is the claimed reward's RewardType cast to int; errorCode is 0 when the ad
            // itself failed, otherwise the server's code from the ads reply.
            if (OnRewardFailedToClaim != null) OnRewardFailedToClaim((int)_claiming.Type, errorCode);
        }
    }
}
