/*
 * Counts GameSetting.Timeout seconds down in Update after StartTimer. When the count reaches zero
 * the timer stops, and IsTimeup stays true until the next StartTimer or StopTimer. Callers poll
 * Instance.IsTimeup.
 */
using LansaRen.Cangkulan.Model;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// One timer for waiting on the server (rejoin): IsTimeup turns true GameSetting.Timeout
    /// seconds after StartTimer, unless StopTimer came first. Kept across scenes.
    /// </summary>
    public class TimeoutManager : MonoBehaviour
    {
        private float _remaining;
        private bool _isRunning;
        private bool _isTimeup;

        private static TimeoutManager _instance;

        public static TimeoutManager Instance
        {
            get { return _instance; }
        }

        public bool IsTimeup
        {
            get { return _isTimeup; }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            DontDestroyOnLoad(this);
        }

        private void Update()
        {
            if (_isRunning)
            {
                // Time.deltaTime is scaled game time, so a time scale of 0 pauses the countdown.
                _remaining -= Time.deltaTime;
                if (_remaining <= 0)
                {
                    _isRunning = false;
                    _isTimeup = true;
                }
            }
        }

        public void StartTimer()
        {
            // Calling this while the timer runs restarts the full count and clears an earlier
            // timeup.
            _remaining = GameSetting.Timeout;
            _isRunning = true;
            _isTimeup = false;
        }

        public void StopTimer()
        {
            _isRunning = false;
            // Because the flag is cleared too, a caller that stops after a timeup no longer sees
            // it.
            _isTimeup = false;
        }
    }
}
