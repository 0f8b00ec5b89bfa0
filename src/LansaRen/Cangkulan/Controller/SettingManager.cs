/*
 * Runs the persistent settings panel: music, animation and notification sliders, plus a pair of
 * toggles that choose whether auto-play takes the highest or the lowest card. Awake restores each
 * control from player preferences and writes defaults on first run. Every change handler writes
 * its value back and saves it at once. The music setting sets the volume of every object tagged
 * Audio, and the notification setting turns the OneSignal subscription on or off. The card choice
 * is sent to the server only while a network game is running, and opening or closing the panel
 * sends screen events based on the current scene index.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Cangkulan.Controller;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View;
using LansaRen.PHPServerConn.HttpRequest;
using LansaRen.PHPServerConn.HttpRequest.Notification;
using UnityEngine;
using UnityEngine.UI;


namespace LansaRen.Cangkulan.Controller
{
    public class SettingManager : MonoBehaviour
    {
        #region DEKLARASI VARIABEL
        /// <summary>
        /// Volume cap for background music sources when music is on; other audio sources get the
        /// slider value directly.
        /// </summary>
        private const float _maxBGMVolume = .5f;

        private static SettingManager _instance;

        [SerializeField]
        private Canvas _panel;

        [SerializeField]
        private GameSetting _gameSetting;

        [SerializeField]
        private Slider _musicSettingSlider;

        [SerializeField]
        private Slider _animationSettingSlider;

        [SerializeField]
        private Slider _notificationSlider;

        [SerializeField]
        private Toggle _playHigestCardToogle;

        [SerializeField]
        private Toggle _playSmallestCardToogle;

        [SerializeField]
        private Color _onColorSlider, _offColorSlider;

        private PushNotifRegRequest _pushNotifRegRequest;

        private PushNotifUnregRequest _pushNotifUnregRequest;

        /// <summary>
        /// Scene index from the last OnLevelWasLoaded; it is 0 until a scene load is reported.
        /// </summary>
        private int _currentLevel;

        public static SettingManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public Slider NotificationSlider
        {
            get
            {
                return _notificationSlider;
            }
        }
        #endregion

        #region FUNGSI AWAKE START DAN UPDATE
        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            else
            {
                // A duplicate removes its whole GameObject before touching any setting, so the
                // first instance's controls stay in charge.
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(this);

            _gameSetting = GameSetting.Instance;

            // Each missing key is written with its default of 1 (on), so later reads find a value.
            if (!PlayerPrefs.HasKey("EnableMusicSetting"))
            {
                _musicSettingSlider.value = 1;
                PlayerPrefs.SetInt("EnableMusicSetting", (int)_musicSettingSlider.value);
            }
            else
            {
                _musicSettingSlider.value = PlayerPrefs.GetInt("EnableMusicSetting");
            }

            if (!PlayerPrefs.HasKey("EnableAnimation"))
            {
                _animationSettingSlider.value = 1;
                PlayerPrefs.SetInt("EnableAnimation", (int)_animationSettingSlider.value);
            }
            else
            {
                _animationSettingSlider.value = PlayerPrefs.GetInt("EnableAnimation");
            }

            if (!PlayerPrefs.HasKey("PlayHighCardSetting"))
            {
                _playHigestCardToogle.isOn = true;
                PlayerPrefs.SetInt("PlayHighCardSetting", 1);
            }
            else
            {
                int isPlayHighCard = PlayerPrefs.GetInt("PlayHighCardSetting");
                if (isPlayHighCard == 1)
                {
                    _playHigestCardToogle.isOn = true;
                }
                else
                {
                    _playHigestCardToogle.isOn = false;
                }

                // The lowest-card toggle is set to the opposite of the highest-card toggle.
                _playSmallestCardToogle.isOn = !_playHigestCardToogle.isOn;
            }

            // One Save writes out whatever defaults were set above.
            PlayerPrefs.Save();
        }

        // Use this for initialization
        private void Start()
        {
            // Applying the stored music value at start sets the tagged volumes and the slider
            // color, and saves the value again.
            ChangeMusicSetting();
        }

        private void OnLevelWasLoaded(int level)
        {
            CameraCanvasManager.SetCameraCanvas(_panel, Camera.main);

            this._currentLevel = level;
        }
        #endregion

        #region FUNGSI OPEN CLOSE WINDOW
        public void OpenWindow()
        {
            _panel.gameObject.SetActive(true);
            CangkulanAnalytics.SendCurrentScreenAnalytics("SettingScreen");
        }

        public void CloseWindow()
        {
            // Only a visible panel reports the screen beneath it, so the call ShowNotification
            // makes on a hidden panel sends nothing.
            if (_panel.gameObject.activeInHierarchy)
            {
                // 1 is the main menu, 2 single player and 3 multiplayer; other indices send
                // nothing.
                if (_currentLevel == 1)
                {
                    CangkulanAnalytics.SendCurrentScreenAnalytics("MainMenuScreen");
                }
                else if (_currentLevel == 2)
                {
                    CangkulanAnalytics.SendCurrentScreenAnalytics("SinglePlayerScreen");
                }
                else if (_currentLevel == 3)
                {
                    CangkulanAnalytics.SendCurrentScreenAnalytics("MultiPlayerScreen");
                }
            }

            _panel.gameObject.SetActive(false);
        }
        #endregion

        #region FUNGSI SETTING
        public bool IsAnimationOn()
        {
            // The slider value is cut to an int, and only 1 counts as on.
            return (int)_animationSettingSlider.value == 1;
        }

        public bool IsPlayHighestCard()
        {
            return _playHigestCardToogle.isOn;
        }

        public void ChangeMusicSetting()
        {
            Debug.Log("change music setting" + _musicSettingSlider.value);
            DefineMusicSetting();

            PlayerPrefs.SetInt("EnableMusicSetting", (int)_musicSettingSlider.value);
            PlayerPrefs.Save();

            ChangeSliderColor(_musicSettingSlider);
        }

        public void ChangeNotificationSetting()
        {
            Debug.Log("change notif setting" + _notificationSlider.value);
            // A value of 0 unsubscribes from OneSignal and any other value subscribes. In both
            // cases the slider value is saved as a float.
            if ((int)_notificationSlider.value == 0)
            {
                Debug.Log("send unreg notif");
                OneSignal.SetSubscription(false);

                SaveCurrentNotificationStatus();
            }
            else
            {
                OneSignal.SetSubscription(true);

                SaveCurrentNotificationStatus();
            }

            ChangeSliderColor(_notificationSlider);
        }

        public void ChangePlayCardTypeSetting()
        {
            Debug.Log("toggle is on " + _playHigestCardToogle.isOn);

            if (_playHigestCardToogle.isOn)
            {
                PlayerPrefs.SetInt("PlayHighCardSetting", 1);
            }
            else
            {
                PlayerPrefs.SetInt("PlayHighCardSetting", 0);
            }

            PlayerPrefs.Save();
            // The choice is saved locally first, then sent to the server if a game is running.
            SendCurrentPlayType();
        }

        public void ChangeAnimationSetting()
        {
            Debug.Log("ChangeAnimationSetting " + _animationSettingSlider.value);

            PlayerPrefs.SetInt("EnableAnimation", (int)_animationSettingSlider.value);
            PlayerPrefs.Save();

            ChangeSliderColor(_animationSettingSlider);
        }

        public void DefineMusicSetting()
        {
            // Only objects tagged Audio that have an AudioSource are affected.
            GameObject[] audioObjectList = GameObject.FindGameObjectsWithTag("Audio");

            AudioSource audioSource;

            foreach (GameObject audioObject in audioObjectList)
            {
                audioSource = audioObject.GetComponent<AudioSource>();
                if (audioSource != null)
                {
                    if (audioObject.GetComponent<BGMManager>() != null)
                    {
                        // Example: slider 1 gives background music 0.5 and other sources 1; slider
                        // 0 gives 0 to every source.
                        if ((int)_musicSettingSlider.value == 0)
                        {
                            audioSource.volume = _musicSettingSlider.value;
                        }
                        else
                        {
                            audioSource.volume = _maxBGMVolume;
                        }
                    }
                    else
                    {
                        audioSource.volume = _musicSettingSlider.value;
                    }
                }
            }
        }

        public void SendCurrentPlayType()
        {
            Debug.Log("send play type to server...");
            // Outside the OnGame state the choice is only stored and nothing is sent.
            if (NetworkController.Instance != null && NetworkController.Instance.State == NetworkController.NetworkState.OnGame)
            {
                Debug.Log("send play card type to server succes");
                if (IsPlayHighestCard())
                {
                    Debug.Log("send play card type high");
                    NetworkController.Instance.SetBotType(BotType.TakeHighCard);
                }
                else
                {
                    Debug.Log("send play card type low");
                    NetworkController.Instance.SetBotType(BotType.TakeLowCard);
                }
            }
        }

        private void SaveCurrentNotificationStatus()
        {
            Debug.Log("current value : " + _notificationSlider.value);
            PlayerPrefs.SetFloat("SendNotifStatus", _notificationSlider.value);
            PlayerPrefs.Save();
        }

        private void ChangeSliderColor(Slider slider)
        {
            // A new ColorBlock keeps the slider's multiplier, disabled color and fade time and
            // replaces the rest.
            ColorBlock sliderColor = new ColorBlock();

            sliderColor.colorMultiplier = slider.colors.colorMultiplier;
            sliderColor.disabledColor = slider.colors.disabledColor;
            sliderColor.fadeDuration = slider.colors.fadeDuration;

            // Values other than exactly 0 or 1 get neither the on color nor the off color.
            if (slider.value == 1)
            {
                sliderColor.normalColor = _onColorSlider;
                sliderColor.pressedColor = _onColorSlider;
                sliderColor.highlightedColor = _onColorSlider;
            }
            else if (slider.value == 0)
            {
                sliderColor.normalColor = _offColorSlider;
                sliderColor.pressedColor = _offColorSlider;
                sliderColor.highlightedColor = _offColorSlider;
            }

            slider.colors = sliderColor;
        }
        #endregion
    }
}
