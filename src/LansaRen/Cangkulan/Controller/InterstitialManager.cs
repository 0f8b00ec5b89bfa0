/*
 * Loads and shows an interstitial ad through GoogleMobileAd, then sends a watch-ad request once
 * the ad is closed and passes the result to OnWatchInterstitialCompletedAction. ShowAd either
 * shows a ready ad at once or starts a load and marks the show as pending with _isShow. The loaded
 * and failed callbacks then finish or cancel that pending show, and _hasLoad allows only one load
 * at a time. A loading notification stays up from ShowAd until the server replies or the load
 * fails.
 */
using LansaRen.Cangkulan.Controller;
using LansaRen.Cangkulan.Controller.Menu;
using LansaRen.Cangkulan.Controller.Multiplayer;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View;
using LansaRen.Cangkulan.View.Multiplayer;
using LansaRen.PHPServerConn.HttpRequest.User;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller
{
    public class InterstitialManager : MonoBehaviour
    {
        #region DEKLARASI VARIABLE
        [SerializeField]
        private string _interstitialAndroidId;

        [SerializeField]
        private string _interstitialIOSId;

        private WatchAdRequest _watchAdRequest;

        /// <summary>
        /// True while a load started by LoadAds is running; the loaded and failed callbacks clear
        /// it.
        /// </summary>
        private bool _hasLoad;
        /// <summary>
        /// Set by ShowAd so that an ad which finishes loading later is shown right away instead of
        /// only being cached.
        /// </summary>
        private bool _isShow;

        #endregion

        #region OnWatchInterstitialComplete
        /// <summary>
        /// Called with the gem count from a successful server reply, or with 0 when the request
        /// fails.
        /// </summary>
        public UnityAction<int> OnWatchInterstitialCompletedAction;
        #endregion

        private void Awake()
        {
            _watchAdRequest = new WatchAdRequest();
            // Wired up in Awake so the request can report back whenever an ad closes.
            _watchAdRequest.OnWatchAdRequestComplete = OnWatchAdRequestComplete;
        }

        // Use this for initialization
        void Start()
        {

            // The unit IDs must be set before LoadAds asks for an ad.
            GoogleMobileAd.SetInterstisialsUnitID(_interstitialAndroidId, _interstitialIOSId, string.Empty);
            GoogleMobileAd.OnInterstitialLoaded += OnInterstitialLoaded;
            GoogleMobileAd.OnInterstitialFailedLoading += OnInterstitialFailedLoading;
            GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;
        }

        private void OnDisable()
        {
            GoogleMobileAd.OnInterstitialLoaded -= OnInterstitialLoaded;
            GoogleMobileAd.OnInterstitialFailedLoading -= OnInterstitialFailedLoading;
            GoogleMobileAd.OnInterstitialClosed -= OnInterstitialClosed;
        }

        #region FUNGSI INTERSTITIAL AD GoogleMobileAd

        #region Fungsi yang di panggil

        public void LoadAds()
        {
            if (!_hasLoad)
            {
                _hasLoad = true;
                GoogleMobileAd.LoadInterstitialAd();
            }
        }

        public void ShowAd()
        {
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");

            _isShow = true;
            Debug.LogFormat("Intertitial Ready : {0}, isLoad : {1}", GoogleMobileAd.IsInterstitialReady, _hasLoad);

            if (GoogleMobileAd.IsInterstitialReady)
            {
                GoogleMobileAd.ShowInterstitialAd();
            }
            else
            {
                // No ad is ready, so start a load, or wait for the one already running.
                // OnInterstitialLoaded will show it because _isShow is set.
                LoadAds();
            }
        }
        #endregion

        private void OnWatchAdRequestComplete(WatchAdActionResult result)
        {
            // Closes the notification opened in ShowAd, whether or not the reply succeeded.
            LoadingNotificationManager.Instance.CloseNotification();

            if (result.IsSuccess)
            {
                if (OnWatchInterstitialCompletedAction != null)
                {
                    OnWatchInterstitialCompletedAction(result.CurrentGem);
                }
            }
            else
            {
                DoFailWatchVideoAction();
            }
        }

        private void DoFailWatchVideoAction()
        {
            if (OnWatchInterstitialCompletedAction != null)
            {
                OnWatchInterstitialCompletedAction(0);
            }
        }

        private void OnInterstitialLoaded()
        {
            // Cleared so that a later LoadAds can request again.
            _hasLoad = false;
            if (_isShow)
            {
                _isShow = false;
                GoogleMobileAd.ShowInterstitialAd();
            }
        }

        private void OnInterstitialFailedLoading()
        {
            _hasLoad = false;
            if (_isShow)
            {
                _isShow = false;
                LoadingNotificationManager.Instance.CloseNotification();
                // A failed load ends the attempt here. No server request is sent, so
                // OnWatchInterstitialCompletedAction is not called.
                WarningNotificationManager.Instance.ShowNotification("Request Gagal");
            }
        }

        private void OnInterstitialClosed()
        {
            _isShow = false;
            // The reward request is sent only after the ad closes.
            _watchAdRequest.SendRequest();
        }
        #endregion
    }
}
