/*
 * Drives the PHP server connection and reward requests from Unity context-menu commands and logs
 * every outcome. Start takes the PHPServerManager singleton, subscribes to its init success and
 * failure events, writes the game id and key into static RewardBaseRequest fields, then creates
 * four request objects with one completion handler each. Menu commands either start manager
 * initialization or send one request, and results come back only through those events. Start must
 * have run before any request command, since the request fields are null until then.
 */
using SellaVan.PHPServerConn.HttpRequest.RewardSystem.Reward;
using SellaVan.PHPServerConn.Manager;
using UnityEngine;

public class ManagerDemo : MonoBehaviour
{
    /// <summary>
    /// Public, but Start overwrites it with PHPServerManager.Instance, so any Inspector value is
    /// replaced.
    /// </summary>
    public PHPServerManager Manager;

    [Header("Reward System Config")]
    public string GameId;
    public string GameKey;
    public int RewardId;

    /// <summary>
    /// Created in Start and each paired with one logging handler; null until Start runs.
    /// </summary>
    private GetRewardListRequest _getRewardListRequest;
    private ClaimRewardRequest _claimRewardRequest;
    private GetAdsVideoRequest _getAdsVideoRequest;
    private GetAdsInterstitialRequest _getAdsInterstitialRequest;

    [Header("Login Data")]
    public string PlayerName;
    public string Email;
    public string Password;
    public string FbToken;
    public string[] Tags;
    public int ItemId;
    /// <summary>
    /// Sent as the only argument of both ad data requests.
    /// </summary>
    public int AdsId = 1;


    // Use this for initialization
    void Start()
    {
        Manager = PHPServerManager.Instance;

        Manager.OnInitSuccess += InitSuccess;
        Manager.OnInitFailed += InitFailed;

        // Assigned through the type name, so they are static and every reward request reads
        // whichever value was set last.
        SellaVan.PHPServerConn.Base.RewardBaseRequest.GameId = GameId;
        SellaVan.PHPServerConn.Base.RewardBaseRequest.GameKey = GameKey;
        _getRewardListRequest = new GetRewardListRequest();
        _getRewardListRequest.OnGetRewardsRequestComplete += OnGetRewardsRequestComplete;
        _claimRewardRequest = new ClaimRewardRequest();
        _claimRewardRequest.OnClaimRewardRequestComplete += OnClaimRewardRequestComplete;
        _getAdsVideoRequest = new GetAdsVideoRequest();
        _getAdsVideoRequest.OnGetAdsVideoRequestComplete += OnGetAdsVideoRequestComplete;
        _getAdsInterstitialRequest = new GetAdsInterstitialRequest();
        _getAdsInterstitialRequest.OnGetAdsInterstitialRequestComplete += OnGetAdsInterstitialRequestComplete;
    }

    void OnDestroy()
    {
        // Removes only the manager subscriptions, so the manager keeps no handlers pointing at
        // this destroyed component.
        Manager.OnInitSuccess -= InitSuccess;
        Manager.OnInitFailed -= InitFailed;
    }

    // Update is called once per frame
    void Update()
    {

    }

    [ContextMenu("Init")]
    public void Init()
    {
        Manager.Init();
    }

    [ContextMenu("Init (Forced)")]
    public void ForceInit()
    {
        Manager.ReInit();
    }

    [ContextMenu("Get Rewards")]
    public void GetRewards()
    {
        // Returns nothing; the reward list arrives later in OnGetRewardsRequestComplete.
        _getRewardListRequest.SendRequest(0, 10, true);
    }

    [ContextMenu("CLaim Rewards")]
    public void ClaimRewards()
    {
        // RewardId comes from the Inspector; the other two arguments are fixed at -1 and 0.
        _claimRewardRequest.SendRequest(RewardId, -1, 0);
    }

    [ContextMenu("Get Ads Video Data")]
    public void GetAdsVideoData()
    {
        _getAdsVideoRequest.SendRequest(AdsId);
    }

    [ContextMenu("Get Ads Interstitiala Data")]
    public void GetAdsInterstitialData()
    {
        _getAdsInterstitialRequest.SendRequest(AdsId);
    }
    

    private void InitSuccess()
    {
        Debug.Log("init success");
    }

    private void InitFailed(PHPServerManager.ErrorCode errorCode, int serverErrorCode)
    {
        // Joins the enum name and the server code with a dash, so a server code of 0 gives a log
        // ending in -0].
        Debug.Log("init failed [" + errorCode + "-" + serverErrorCode + "]");
    }

    private void OnGetRewardsRequestComplete(RewardListActionResult result)
    {
        if (result.IsSuccess)
        {
            string message = "Get Rewards data (" + result.PointLabel + "):";
            for (int i = 0; i < result.Rewards.Length; i++)
            {
                message += "\n" + (i + 1) + ": " + result.Rewards[i];
            }
            Debug.Log(message);
        }
        else
        {
            // Failure logs only the error code, as a warning.
            Debug.LogWarning("Get Rewards error: " + result.ErrorCode);
        }
    }

    private void OnClaimRewardRequestComplete(ClaimRewardActionResult result)
    {
        if (result.IsSuccess)
        {
            Debug.Log("Claim Rewards data (" + result.Vaild + "): " + result.Status);
        }
        else
        {
            Debug.LogWarning("Claim Rewards error: " + result.ErrorCode);
        }
    }

    private void OnGetAdsVideoRequestComplete(AdsVideoActionResult result)
    {
        if (result.IsSuccess)
        {
            Debug.Log("Get Ads Video data (" + result.Adsvideo + "): ");
        }
        else
        {
            Debug.LogWarning("Get Ads Video error: " + result.ErrorCode);
        }
    }
    private void OnGetAdsInterstitialRequestComplete(AdsInterstitialActionResult result)
    {
        if (result.IsSuccess)
        {
            Debug.Log("Get Ads Interstitial data (" + result.Adsinterstitial + "): ");
        }
        else
        {
            Debug.LogWarning("Get Ads Interstitial error: " + result.ErrorCode);
        }
    }
}
