/*
 * Provides a persistent, globally reachable MessageNotificationManager for the waiting message
 * shown while the game waits on the server, such as during ShowAd.
 */
using LansaRen.Cangkulan.Controller.Multiplayer;
using LansaRen.Cangkulan.View.Multiplayer;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller.Menu
{
    public class LoadingNotificationManager : MessageNotificationManager
    {
        #region DEKLARASI VARIABEL
        private static LoadingNotificationManager _instance;

        public static LoadingNotificationManager Instance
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
            // Each Awake replaces Instance, so the most recently awakened copy is the one used.
            _instance = this;
        }
        #endregion
    }
}
