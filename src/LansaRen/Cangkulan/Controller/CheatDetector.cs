using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Detects cheats and shows a panel when a cheat is detected
    /// </summary>
    public class CheatDetector : MonoBehaviour
    {
        /// <summary>
        /// Assigned nowhere in this class; detection only shows the panel.
        /// </summary>
        private bool _isCheater = false;

        [SerializeField]
        private Canvas _notificationPanel;

        private void Awake()
        {
            // Kept across scene loads so detectors started once keep reporting to this instance.
            DontDestroyOnLoad(this);
        }

        private void Start()
        {
            ObscuredCheatingDetector.StartDetection(OnCheatDetected); // subscribing to Cheating Detection event
            InjectionDetector.StartDetection(OnCheatDetected); // subscribing to Cheating Detection event
            // All three detectors share one callback, so any of them shows the same panel.
            SpeedHackDetector.StartDetection(OnCheatDetected);
            
        }
        

        private void OnCheatDetected()
        {
            Debug.Log("cheat detected");
            _notificationPanel.gameObject.SetActive(true);
        }

        public void ConfirmCheat()
        {
            Application.Quit();
        }

        private void OnLevelWasLoaded(int level)
        {
            // The panel is re-bound to the new scene's main camera after each load, since the old
            // camera is gone.
            CameraCanvasManager.SetCameraCanvas(_notificationPanel, Camera.main);
        }
    }
}
