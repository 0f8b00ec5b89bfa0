/*
 * Keeps the local player's data and its views up to date and stores whether a game is in progress.
 * One instance survives scene loads. In Start it subscribes to NetworkController.OnMyActorUpdated,
 * and each update is copied into MyData and pushed to MyDataViewer and the booster window when
 * those exist. The InGame player preference marks an unfinished game, and Awake turns a leftover 1
 * into IsMustCheckInGameStatus for other code to act on. ClearData erases all stored preferences.
 */
using Cangkulan.Controller;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View.Multiplayer;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LansaRen.Cangkulan.Controller.Multiplayer;

namespace LansaRen.Cangkulan.Controller.Menu
{
    public class MyDataManager : MonoBehaviour
    {
        /// <summary>
        /// True when a game may still be in progress. It is set from the saved flag in Awake and by
        /// SaveInGameState, and can be written through IsMustCheckInGameStatus.
        /// </summary>
        private bool _isMustCheckInGameStatus;

        private static MyDataManager _instance;
        public static MyDataManager Instance
        {
            get
            {
                return _instance;
            }
        }

        #region MONOBEHAVIOUR LIFETIMES
        private void Awake()
        {
            DontDestroyOnLoad(this);
            if (_instance == null)
            {
                _instance = this;
            }
            else
            {
                // A second copy removes itself and skips the in-game check, so the saved flag is
                // read only once.
                Destroy(this);
                return;
            }

            if (IsPlayerStillInGame)
            {
                _isMustCheckInGameStatus = true;
            }
        }

        private void Start()
        {
            NetworkController instance = NetworkController.Instance;
            // Requires NetworkController.Instance to exist when Start runs.
            instance.OnMyActorUpdated = (UnityAction<ActorProperties>)Delegate.Combine(instance.OnMyActorUpdated, new UnityAction<ActorProperties>(OnMyDataUpdate));
        }

        /// <summary>
        /// Called by Unity when the manager is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            NetworkController instance = NetworkController.Instance;
            // Delegate.Remove matches on target and method, so a new delegate for OnMyDataUpdate
            // removes the one added in Start.
            instance.OnMyActorUpdated = (UnityAction<ActorProperties>)Delegate.Remove(instance.OnMyActorUpdated, new UnityAction<ActorProperties>(OnMyDataUpdate));
        }

        void OnMyDataUpdate(ActorProperties data)
        {
            // The explicit cast throws InvalidCastException if the actor passed in is not a
            // MyActorProperties.
            MyActorProperties myData = (MyActorProperties)data;
            Debug.Log("update my data and view, actor number : " + myData.ActorNumber + " seat index : " + myData.SeatIndex);
            // MyData is updated before the viewer and the booster window so that both read the new
            // values.
            MyData.Instance.UpdateData(myData);

            if (MyDataViewer.Instance != null)
            {
                Debug.Log("update my data view");
                MyDataViewer.Instance.UpdateInfo(MyData.Instance);
            }

            if (MenuController.Instance != null)
            {
                MenuController.Instance.InitBuyBoosterWindowView();
            }
        }

        public void MyDataUpdate()
        {
            if (MyDataViewer.Instance != null)
            {
                Debug.Log("update my data view");
                MyDataViewer.Instance.UpdateInfo(MyData.Instance);
            }
        }

        public void UpdatePlayerInfo()
        {
            Debug.Log("update player info");
            // Unlike MyDataUpdate, this method does not check whether the viewer exists.
            MyDataViewer.Instance.UpdateInfo(MyData.Instance);
        }

        private void OnLevelWasLoaded(int level)
        {
            // Scene 1 gets a new viewer, which is filled from the data already held.
            if (level == 1)
            {
                if (MyDataViewer.Instance != null)
                {
                    Debug.Log("update my data view");
                    MyDataViewer.Instance.UpdateInfo(MyData.Instance);
                }
            }
        }
        #endregion

        public void ClearData()
        {
            Debug.Log("clear data");
            // Both stores are cleared, which also removes the InGame flag and every saved setting.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            ObscuredPrefs.DeleteAll();
            ObscuredPrefs.Save();
        }

        /// <summary>
        /// Both writes are flushed with Save, so a crash in a game keeps the 1.
        /// </summary>
        public void SaveInGameState(bool inGameStatus)
        {
            _isMustCheckInGameStatus = inGameStatus;

            if (inGameStatus)
            {
                PlayerPrefs.SetInt("InGame", 1);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.SetInt("InGame", 0);
                PlayerPrefs.Save();
            }
        }

        public bool IsPlayerStillInGame
        {
            get
            {
                // GetInt returns 0 for a missing key, so no saved value means the player is not in
                // a game.
                return PlayerPrefs.GetInt("InGame") == 1 ? true : false;
            }
        }

        public bool IsMustCheckInGameStatus
        {
            get
            {
                return _isMustCheckInGameStatus;
            }

            set
            {
                _isMustCheckInGameStatus = value;
            }
        }
    }
}
