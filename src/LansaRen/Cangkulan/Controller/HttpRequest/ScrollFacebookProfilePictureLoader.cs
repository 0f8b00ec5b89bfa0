/*
 * Takes batches of Facebook ids and loads a small profile image for each id, one batch at a time.
 * LoadProfilePicture only adds a batch to a queue that Awake creates. Update starts a batch only
 * when no loads from the previous batch are still pending. Each finished load lowers the pending
 * count, removes its handler and passes the user info on through OnProfilePicturesLoaded. When the
 * count reaches zero, the next queued batch can start.
 */
using LansaRen.Utility;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LansaRen.Cangkulan.Controller.HttpRequest
{
    public class ScrollFacebookProfilePictureLoader : MonoBehaviour
    {
        [SerializeField]
        private ListViewVerticalGenerator _listViewGenerator = null;
        public UnityAction<FacebookUserInfo> OnProfilePicturesLoaded;

        private Queue<string[]> _loadTaskList = null;
        private bool _isTaskDone;
        private int _totalTask;

        private const string _idKey = "id";
        private void Awake()
        {
            _isTaskDone = true;
            _loadTaskList = new Queue<string[]>();
        }

        private void Update()
        {
            if(_isTaskDone && _loadTaskList.Count > 0)
            {
                _isTaskDone = false;
                string[] ids = _loadTaskList.Dequeue();
                int idLen = ids.Length;
                for (int i = 0; i < idLen; i++)
                {
                    // The count goes up before the load starts, so the completion callback's
                    // decrement always has a matching increment.
                    _totalTask++;
                    FacebookUserInfo f = new FacebookUserInfo(new Dictionary<string, string> { { _idKey, ids[i] } });
                    f.OnProfileImageLoaded += OnProfileImagePlayerOnRoomLoaded;
                    f.LoadProfileImage(FacebookProfileImageSize.small);
                    Debug.LogFormat("load profil picture fbid : {0}", f.id);
                }
                // An empty batch starts no loads, so no callback ever resets the flag; without
                // this check the queue would stay stuck.
                if(_totalTask == 0)
                {
                    _isTaskDone = true;
                }
            }
        }

        public void LoadProfilePicture(string[] listFBID)
        {
            Debug.Log("enqueue load profile picture task");
            _loadTaskList.Enqueue(listFBID);
        }

        private void OnProfileImagePlayerOnRoomLoaded(FacebookUserInfo info)
        {
            // The count drops for a null info too, so a failed load still lets the batch finish.
            _totalTask--;
            if(info != null)
            {
                info.OnProfileImageLoaded -= OnProfileImagePlayerOnRoomLoaded;
            }
            else
            {
                Debug.LogError("OnProfileImagePlayerOnRoomLoaded, info null");
            }

            if(OnProfilePicturesLoaded != null)
            {
                OnProfilePicturesLoaded.Invoke(info);
            }

            if(_totalTask == 0)
            {
                _isTaskDone = true;
            }
        }
    }
}
