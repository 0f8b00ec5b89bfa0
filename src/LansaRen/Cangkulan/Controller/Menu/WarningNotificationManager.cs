/*
 * Provides a persistent, globally reachable MessageNotificationManager for warning messages, such
 * as the notice shown when an ad fails to load.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller.Menu
{
    public class WarningNotificationManager : MessageNotificationManager
    {
        #region DEKLARASI VARIABEL
        private static WarningNotificationManager _instance;

        public static WarningNotificationManager Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region FUNGSI AWAKE START DAN UPDATE
        private void Awake()
        {
            DontDestroyOnLoad(this);
            // Each Awake replaces Instance, so the latest copy is the one other code reaches.
            _instance = this;
        }
        #endregion
    }
}
