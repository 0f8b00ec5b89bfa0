/*
 * Plays a rewarded video ad and, once it finishes, asks the server to credit the player through a
 * WatchAdRequest, then reports the outcome through OnWatchAdCompletedAction. ShowAd opens a
 * loading notice, initializes the ad service and starts a coroutine that polls each frame until
 * the rewarded zone is ready, then shows the ad with AdsCallBack as its result callback. A
 * finished ad sends the server request, and the reply arrives in OnWatchAdRequestComplete. Any
 * other ad result, or a failed reply, invokes the action with 0. Awake must run before ShowAd,
 * because it creates the request and subscribes the reply handler.
 */
using LansaRen.Cangkulan.Controller.Menu;
using LansaRen.Cangkulan.Model;
using LansaRen.PHPServerConn.HttpRequest.User;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;


namespace LansaRen.Cangkulan.Controller
{
    public class UnityAdsManager : MonoBehaviour
    {
        [SerializeField]
        private string _gameIdAndroid = "YOUR_UNITY_ADS_GAME_ID";

        [SerializeField]
        private string _gameIdIOS = "YOUR_UNITY_ADS_GAME_ID";
        
        private const string _zone = "rewardedVideo";

        private string _gameId;   
        private string _token;
        
        /// <summary>
        /// Reset to false at the start of each ShowAd and set only on a Finished result, so Skipped
        /// and Failed results both take the failure path.
        /// </summary>
        private bool _isWatchAdsDone;
        
        private WatchAdRequest _watchAdRequest;

        /// <summary>
        /// Gets the server's current gem count on success, or 0 when the ad was not finished or the
        /// server request failed; with no listener, nothing is reported.
        /// </summary>
        public UnityAction<int> OnWatchAdCompletedAction;

        private void Awake()
        {
            _watchAdRequest = new WatchAdRequest();
            _watchAdRequest.OnWatchAdRequestComplete += OnWatchAdRequestComplete;
        }

        private System.Collections.IEnumerator WaitingAdReady()
        {
            Debug.Log("start waiting ads");
            var options = new ShowOptions();
            options.resultCallback = AdsCallBack;

            // There is no timeout: if the zone never becomes ready, the coroutine keeps waiting
            // and the loading notice stays open.
            while (!Advertisement.IsReady(_zone))
            {
                yield return null;
            }
            Advertisement.Show(_zone, options);
            
            LoadingNotificationManager.Instance.CloseNotification();
        }

        public void ShowAd()
        {
            Debug.Log("Show Ad");
            LoadingNotificationManager.Instance.ShowNotification(MessageManager.MenungguResponServer);
            
            _isWatchAdsDone = false;
            _gameId = _gameIdAndroid;
            // The second argument turns on the ad service's test mode.
            Advertisement.Initialize(_gameId,true);
            StartCoroutine(WaitingAdReady());
        }
        
        private void AdsCallBack(ShowResult obj)
        {
            Debug.Log("AdsCallBack" + obj);
            
            LoadingNotificationManager.Instance.CloseNotification();
            
            switch (obj)
            {
                case ShowResult.Finished:
                    Debug.Log("finished");
                    _isWatchAdsDone = true;
                    break;
                case ShowResult.Failed:
                    Debug.Log("fail");
                    break;
            }

            if (_isWatchAdsDone)
            {
                Debug.Log("Watch Ad Done, Send Watch Ad Request");
                // This second notice covers the wait for the server reply;
                // OnWatchAdRequestComplete closes it before invoking the action.
                LoadingNotificationManager.Instance.ShowNotification(MessageManager.MenungguResponServer);
                _watchAdRequest.SendRequest();
            }
            else
            {
                DoFailWatchVideoAction();
            }
        }

        private void DoFailWatchVideoAction()
        {
            if (OnWatchAdCompletedAction != null)
            {
                OnWatchAdCompletedAction.Invoke(0);
            }
        }

        private void OnWatchAdRequestComplete(WatchAdActionResult result)
        {
            LoadingNotificationManager.Instance.CloseNotification();
            
            if (result.IsSuccess)
            {
                if (OnWatchAdCompletedAction != null)
                {
                    OnWatchAdCompletedAction.Invoke(result.CurrentGem);
                }
            }
            else
            {
                DoFailWatchVideoAction();
            }
        }
    }
}
