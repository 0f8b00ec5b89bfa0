/*
 * Guards the looping alert with a flag, so repeated PlayAlert calls start the loop once and
 * StopAlert only stops a loop this component started.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Loops the alert sound while a turn's last seconds run.
    /// </summary>
    public class AlertTimerSoundManager : MonoBehaviour
    {
        private bool _isPlaying;

        public void PlayAlert()
        {
            if (!_isPlaying)
            {
                _isPlaying = true;
                // Each start here is matched by exactly one StopSoundLoop of the same SFX below.
                SFXManager.Instance.PlaySoundLoop(SFX.AlertTimer);
            }
        }

        public void StopAlert()
        {
            if (_isPlaying)
            {
                _isPlaying = false;
                SFXManager.Instance.StopSoundLoop(SFX.AlertTimer);
            }
        }
    }
}
