/*
 * Drives one full-screen video playback built from a prefab in Resources, and shows a countdown
 * before the video can be skipped. PlayVideo spawns the player if needed, then a coroutine either
 * plays a loaded clip at once or starts loading it. Update polls the player's state every frame
 * and reacts to changes: it starts playback once loading reaches READY, ticks the skip countdown
 * while PLAYING, and routes skip, end and load timeout into one shared teardown. The UnityAction
 * hooks report each stage to outside listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VideoController : MonoBehaviour {

    [HideInInspector]
    public GameObject MediaPlayerObject;
    [HideInInspector]
    public MediaPlayerCtrl MediaPlayer;
    [HideInInspector]
    public GameObject MediaPlayerParent;

    [Header("Video Controller")]
    public string VideoPath;
    public Button SkipButton;

    /// <summary>
    /// Last state polled from the player; Update compares it with the live state to detect changes,
    /// so the branches at the top of Update act on the previous frame's value.
    /// </summary>
    private MediaPlayerCtrl.MEDIAPLAYER_STATE MediaPlayerState;

    [Header("Video Info")]
    public float TimeToSkip;
    public Text TimeToSkipText;
    public float VideoDuration;
    public Text VideoTimeLeft;

    public GameObject LoadingImage;
    [SerializeField]
    private float _timeOut;

    private GameObject _resourcesTemp;

    /// <summary>
    /// Set while a Load is pending; Update starts playback once the state reaches READY.
    /// </summary>
    private bool _isVideoWaitingToPlay;
    private bool _isVideoSkipped;
    private bool _isVideoEnd;
    private float _timeLeft;
    private float _timeToSkip;

    /// <summary>
    /// Each hook starts as an empty delegate, so invoking it with no subscribers does not throw a
    /// null reference.
    /// </summary>
    public UnityAction OnVideoLoading = delegate { };
    public UnityAction OnVideoPlaying = delegate { };
    public UnityAction OnVideoEnd = delegate { };
    public UnityAction OnVideoSkipped = delegate { };
    public UnityAction OnVideoError = delegate { };

    void Awake()
    {
        // The prefab is loaded once here and instantiated only when PlayVideo finds no player.
        _resourcesTemp = Resources.Load("FullScreen") as GameObject;
    }

    void Start () {
        _isVideoWaitingToPlay = false;
        _isVideoSkipped = false;
        _isVideoEnd = false;
        _timeLeft = VideoDuration;
        _timeToSkip = TimeToSkip;

        if (SkipButton != null)
        {
            SkipButton.onClick.AddListener(OnSkipButtonClicked);
            SkipButton.interactable = false;
            SkipButton.gameObject.SetActive(false);
        }
        if (VideoTimeLeft != null)
        {
            VideoTimeLeft.gameObject.SetActive(true);
            // Rounds up, so a TimeToSkip of 2.3 reads "3 seconds" and 1 reads "1 second".
            int timeLeftInSeconds = Mathf.CeilToInt(TimeToSkip);
            VideoTimeLeft.text = "You can skip in " + timeLeftInSeconds + " second" + (timeLeftInSeconds > 1 ? "s" : string.Empty);
            VideoTimeLeft.gameObject.SetActive(false);
        }
        if (LoadingImage != null)
        {
            LoadingImage.SetActive(false);
        }
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
        {
            _timeLeft -= Time.deltaTime;
            _timeToSkip -= Time.deltaTime;
            UpdateTimer();
        }
        else if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY && _isVideoSkipped)
        {
            _isVideoSkipped = false;
            HandleVideoSkipped();
        }
        else if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.END && !_isVideoEnd)
        {
            _isVideoEnd = true;
            HandleVideoFinish();
        }

        if (MediaPlayer != null)
        {
            if (MediaPlayerState != MediaPlayer.GetCurrentState())
            {
                MediaPlayerState = MediaPlayer.GetCurrentState();
                CheckVideoState();
            }
            if (_isVideoWaitingToPlay && MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
            {
                _isVideoWaitingToPlay = false;
                StartPlayingVideo();
            }
        }
    }


    void SpawnMediaPlayer(GameObject temp)
    {
        if (temp != null)
        {
            MediaPlayerParent = Instantiate(temp);
            MediaPlayerParent.name = "FullScreen";
            // The prefab's second child (index 1) must hold the MediaPlayerCtrl.
            MediaPlayerObject = MediaPlayerParent.transform.GetChild(1).gameObject;
            MediaPlayer = MediaPlayerObject.GetComponent<MediaPlayerCtrl>();
            MediaPlayer.m_strFileName = VideoPath;
            MediaPlayer.m_bFullScreen = true;
            MediaPlayer.m_bSupportRockchip = true;
            MediaPlayer.m_bLoop = false;
            // Autoplay is off so that playback starts only through OnMediaPlayerReady or
            // StartPlayingVideo.
            MediaPlayer.m_bAutoPlay = false;
            MediaPlayer.m_bInit = false;
            MediaPlayerParent.GetComponent<MediaPlayerFullScreenCtrl>().m_objVideo = MediaPlayerObject;
            MediaPlayerState = MediaPlayer.GetCurrentState();
        }
        else
        {
            // MediaPlayer stays null on this path.
            Debug.LogWarning("Couldn't find VideoManager in Resources folder");
        }
    }

    void DestroyMediaPlayer()
    {
        MediaPlayerParent.GetComponent<SelfDestroyer>().DestroySelf();
    }

    public void PlayVideo()
    {
        OnVideoLoading();
        if (MediaPlayer == null)
        {
            // An existing player is reused, so a second call skips spawning.
            SpawnMediaPlayer(_resourcesTemp);
        }
        StartCoroutine(OnMediaPlayerReady());
    }

    IEnumerator OnMediaPlayerReady()
    {
        // The short delay gives the newly spawned player a moment before its state is read.
        yield return new WaitForSeconds(0.1f);
        _timeLeft = VideoDuration;
        _timeToSkip = TimeToSkip;
        _isVideoEnd = false;
        _isVideoSkipped = false;
        MediaPlayer.gameObject.SetActive(true);
        // A clip that is already loaded plays at once; otherwise it is loaded and Update finishes
        // the start.
        if (MediaPlayer.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY)
        {
            OnVideoPlaying();
            SkipButton.gameObject.SetActive(true);
            MediaPlayer.Play();
        }
        else
        {
            StartCoroutine(TimeOutLoadVideo());
            LoadingImage.SetActive(true);
            MediaPlayer.Load(VideoPath);
            _isVideoWaitingToPlay = true;
        }
    }

    void OnSkipButtonClicked()
    {
        MediaPlayer.UnLoad();
        MediaPlayer.gameObject.SetActive(false);
        _isVideoSkipped = true;
        SkipButton.interactable = false;
        SkipButton.gameObject.SetActive(false);
        VideoTimeLeft.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shared teardown, reached from the error, skip and finish handlers.
    /// </summary>
    void OnExitButtonClicked()
    {
        MediaPlayer.UnLoad();
        MediaPlayer.gameObject.SetActive(false);
        SkipButton.interactable = false;
        SkipButton.gameObject.SetActive(false);
        VideoTimeLeft.gameObject.SetActive(false);
        DestroyMediaPlayer();
    }

    /// <summary>
    /// Counts down in whole seconds and checks the polled state before each wait. With _timeOut 2.5
    /// it checks at 2.5, 1.5 and 0.5, about three seconds in all. A value of zero or less fails at
    /// once. Reaching PLAYING stops it quietly; otherwise it reports an error.
    /// </summary>
    IEnumerator TimeOutLoadVideo()
    {
        //Check video
        float timeOutTemp = _timeOut;
        while (timeOutTemp > 0f)
        {
            if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
            {
                yield break;
            }
            timeOutTemp -= 1f;
            yield return new WaitForSeconds(1f);
        }
        HandleVideoError();
    }

    private void StartPlayingVideo()
    {
        OnVideoPlaying();
        MediaPlayer.gameObject.SetActive(true);
        MediaPlayer.Play();
        VideoTimeLeft.gameObject.SetActive(true);
        SkipButton.gameObject.SetActive(true);
        LoadingImage.SetActive(false);
    }

    void UpdateTimer()
    {
        // Ceiling keeps the label from showing 0 while time remains, so 0.4 seconds shows "1
        // second".
        int timeLeftInSeconds = Mathf.CeilToInt(_timeToSkip);
        VideoTimeLeft.text = "You can skip in " + timeLeftInSeconds + " second" + (timeLeftInSeconds > 1 ? "s" : string.Empty);
        // Checking interactable makes this block run once: the first frame the countdown reaches
        // zero. Removing all listeners before adding one keeps a single skip handler.
        if (_timeToSkip <= 0 && !SkipButton.interactable)
        {
            VideoTimeLeft.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(true);
            SkipButton.onClick.RemoveAllListeners();
            SkipButton.onClick.AddListener(OnSkipButtonClicked);
            TimeToSkipText.text = "Tap here to skip";
            SkipButton.interactable = true;
        }
        else if (_timeToSkip > 0)
        {
            SkipButton.interactable = false;
        }
    }

    void HandleVideoError()
    {
        Debug.Log("Video failed to load");
        // Unloads and hides the player before the error hook fires, then falls into the common
        // exit teardown.
        MediaPlayer.UnLoad();
        MediaPlayer.gameObject.SetActive(false);
        LoadingImage.SetActive(false);
        OnVideoError();
        OnExitButtonClicked();
    }

    void HandleVideoSkipped()
    {
        Debug.Log("Video skipped");
        OnVideoSkipped();
        OnExitButtonClicked();
    }

    void HandleVideoFinish()
    {
        Debug.Log("Video finished");
        VideoTimeLeft.gameObject.SetActive(false);
        OnVideoEnd();
        OnExitButtonClicked();
    }

    /// <summary>
    /// Only logs the new state; it changes nothing.
    /// </summary>
    void CheckVideoState()
    {
        if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY)
        {
            Debug.Log("Video not ready");
        }
        else if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
        {
            Debug.Log("Video ready");
        }
        else if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
        {
            Debug.Log("Video end");
        }
        else if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
        {
            Debug.Log("Video playing");

        }
        else if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
        {
            Debug.Log("Video paused");
        }
        else if (MediaPlayerState == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED)
        {
            Debug.Log("Video stopped");
        }
        else //ERROR
        {
            Debug.Log("Video error");
        }
    }
}

/// <summary>
/// Holds a constant version string and nothing else.
/// </summary>
public class AMMSettings
{
    public const string VERSION_NUMBER = "1.5";
}
