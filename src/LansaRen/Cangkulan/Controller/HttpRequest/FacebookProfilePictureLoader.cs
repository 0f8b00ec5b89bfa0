/*
 * Keeps one persistent instance that caches profile textures by id, loads them through
 * FacebookUserInfo and saves them across sessions with PlayerPrefs and ImageIO. LoadProfilePicture
 * starts a large-image request. Its callback stores the texture with AddProfilePicture and then
 * raises OnProfilePictureLoaded with the id. RedefineDictionary sets to null the entries of ids
 * not found among the given players, and SavePictureInDictionary skips those when it writes
 * numbered slots and a slot counter. LoadSavedPicture reads those slots back into the cache. The
 * dictionary is created only in Awake, so Awake must run on this instance before any other member
 * is used.
 */
using UnityEngine;
using Cangkulan.Controller;

namespace LansaRen.Cangkulan.Controller.HttpRequest
{
    using LansaRen.Utility;
    using System.Collections.Generic;

    public class FacebookProfilePictureLoader : MonoBehaviour
    {

        private const string _idKey = "id";

        /// <summary>
        /// Raised with the user id whenever the callback receives non-null info, even if no image
        /// arrived, so a listener's GetPicture call can still return null.
        /// </summary>
        public UnityEngine.Events.UnityAction<string> OnProfilePictureLoaded;

        /// <summary>
        /// Maps an id to its texture. A value can be null once RedefineDictionary has cleared it.
        /// </summary>
        private Dictionary<string, Texture2D> _profilePictureDictionary;

        private static FacebookProfilePictureLoader _instance;
        public static FacebookProfilePictureLoader Instance
        {
            get
            {
                return _instance;
            }
        }

        void Awake()
        {
            // Called before the instance check; only the first becomes Instance and gets a
            // dictionary, any other is destroyed.
            DontDestroyOnLoad(this);
            if (_instance == null)
            {
                _instance = this;
                _profilePictureDictionary = new Dictionary<string, Texture2D>();
            }
            else
            {
                Destroy(this);
            }
        }

        public void LoadProfilePicture(string fbId)
        {
            UnityEngine.Debug.Log("load profile " + fbId);
            // The info object is built from a one-entry map holding only the id.
            FacebookUserInfo fbInfo = new FacebookUserInfo(new Dictionary<string, string> { { _idKey, fbId } });
            // The handler is removed in the callback only when an image arrived. On failure it
            // stays subscribed.
            fbInfo.OnProfileImageLoaded += OnProfileImagePlayerOnRoomLoaded;
            fbInfo.LoadProfileImage(FacebookProfileImageSize.large);
        }

        /// <summary>
        /// Adds a new id or overwrites the texture of an existing one, so repeated loads keep only
        /// the latest image.
        /// </summary>
        public void AddProfilePicture(string fbId, Texture2D profilePicture)
        {
            if ( !_profilePictureDictionary.ContainsKey(fbId) )
                _profilePictureDictionary.Add(fbId, profilePicture);
            else
                _profilePictureDictionary[fbId] = profilePicture;
        }

        private void OnProfileImagePlayerOnRoomLoaded(FacebookUserInfo info)
        {
            if (info != null)
            {
                if (info.GetProfileImage(FacebookProfileImageSize.large) != null)
                {
                    UnityEngine.Debug.Log("OnProfileImagePlayerOnRoomLoaded " + info.id + ", pp : " + info.GetProfileImage(FacebookProfileImageSize.large).name);
                    info.OnProfileImageLoaded -= OnProfileImagePlayerOnRoomLoaded;
                    AddProfilePicture(info.id, info.GetProfileImage(FacebookProfileImageSize.large));
                }
                    
                else
                    UnityEngine.Debug.LogError("OnProfileImagePlayerOnRoomLoaded, profile image null");
            }
            else
            {
                UnityEngine.Debug.LogError("OnProfileImagePlayerOnRoomLoaded, info null");
            }

            // This check runs after both the success and the failure branches, so listeners are
            // told about a failed image too.
            if (OnProfilePictureLoaded != null && info != null)
            {
                OnProfilePictureLoaded(info.id);
            }
        }

        /// <summary>
        /// Returns null both for an unknown id and for an entry that RedefineDictionary has
        /// cleared.
        /// </summary>
        public Texture2D GetPicture(string fbId)
        {
            if (_profilePictureDictionary.ContainsKey(fbId))
                return _profilePictureDictionary[fbId];

            return null;
        }

        public void RedefineDictionary(ActorProperties[] listPlayer)
        {
            int listPlayerCount = listPlayer.Length;
            bool findFriend;

            // The keys are copied first because assigning through the indexer while enumerating
            // Keys directly would throw InvalidOperationException.
            List<string> keyList = new List<string>(_profilePictureDictionary.Keys);

            foreach (string keyPP in keyList)
            {
                findFriend = false;
                for (int x = 0; x < listPlayerCount; x++)
                {
                    if (keyPP == listPlayer[x].FBID)
                    {
                        findFriend = true;
                        break;
                    }
                }

                // Unmatched entries are set to null, not removed. For example, with cache {A, B}
                // and players [A], B stays as a key with a null value.
                if (!findFriend)
                {
                    _profilePictureDictionary[keyPP] = null;
                }
            }
        }

        public void SavePictureInDictionary()
        {
            Debug.Log("SavePictureInDictionary");

            // Deletes every slot from the previous save, both the texture and its id key, and
            // resets the counter to 0 before new slots are written.
            if (PlayerPrefs.HasKey("ProfilePictureLoadCounter"))
            {
                int lastCounter = PlayerPrefs.GetInt("ProfilePictureLoadCounter");
                Debug.LogFormat("ProfilePictureLoadCounterKey exist, load picture : {0}", lastCounter);

                string key;
                if (lastCounter > 0)
                {
                    int ppWidth = PlayerPrefs.GetInt("WidthProfilePicture");
                    int ppHeight = PlayerPrefs.GetInt("HeightProfilePicture");
                    for (int i = 0; i < lastCounter; i++)
                    {
                        key = "ProfilePicture" + i.ToString();
                        Debug.LogFormat("delete picture key {0}", key);
                        ImageIO.DeleteTexture2D(key);

                        key = "FBID" + i.ToString();
                        Debug.LogFormat("fbid key {0}", key);
                        if (PlayerPrefs.HasKey(key))
                            PlayerPrefs.DeleteKey(key);
                    }

                    PlayerPrefs.SetInt("ProfilePictureLoadCounter", 0);
                    PlayerPrefs.Save();
                }
            }

            // The counter advances only for non-null textures, so slots stay contiguous. For
            // example, A (texture), B (null), C (texture) are saved as slots 0 and 1 with a
            // counter of 2.
            int counter = 0;

            string keyName;

            Texture2D pp;

            List<string> keyList = new List<string>(_profilePictureDictionary.Keys);

            foreach (string key in keyList)
            {
                pp = _profilePictureDictionary[key];
                if (pp != null)
                {
                    keyName = "ProfilePicture" + counter.ToString();
                    ImageIO.SaveTexture2D(keyName, pp);

                    keyName = "FBID" + counter.ToString();
                    PlayerPrefs.SetString(keyName, key);
                    counter++;
                }
                else
                {
                    Debug.LogErrorFormat("save picture null, save fail, fbid : {0}", key);
                }
            }

            //save counter
            PlayerPrefs.SetInt("ProfilePictureLoadCounter", counter);
            PlayerPrefs.Save();
        }

        public void LoadSavedPicture()
        {
            if (PlayerPrefs.HasKey("ProfilePictureLoadCounter"))
            {
                int lastCounter = PlayerPrefs.GetInt("ProfilePictureLoadCounter");
                Debug.LogFormat("ProfilePictureLoadCounterKey exist, load picture : {0}", lastCounter);

                string key;
                if (lastCounter > 0)
                {
                    int ppWidth = PlayerPrefs.GetInt("WidthProfilePicture");
                    int ppHeight = PlayerPrefs.GetInt("HeightProfilePicture");
                    // The size comes from the stored width and height preferences. The same
                    // texture object is passed to every LoadTexture2D call.
                    Texture2D emptyTexture = new Texture2D(ppWidth, ppHeight, TextureFormat.RGB24, false);

                    string fbId;

                    Texture2D pp;
                    for (int i = 0; i < lastCounter; i++)
                    {
                        key = "ProfilePicture" + i.ToString();
                        Debug.LogFormat("load picture key {0}", key);
                        pp = ImageIO.LoadTexture2D(key, emptyTexture);

                        key = "FBID" + i.ToString();
                        // If the id key is missing, the picture is stored under an empty id, and
                        // later slots with missing ids overwrite it.
                        fbId = string.Empty;
                        Debug.LogFormat("load key {0}", key);
                        if (PlayerPrefs.HasKey(key))
                        {
                            fbId = PlayerPrefs.GetString(key);
                        }

                        Debug.LogFormat("result loaded fbid : {0}, texture : {1}", fbId, pp);

                        // Adds or overwrites, so saved pictures replace cached ones that have the
                        // same id.
                        if (!_profilePictureDictionary.ContainsKey(fbId))
                            _profilePictureDictionary.Add(fbId, pp);
                        else
                            _profilePictureDictionary[fbId] = pp;
                    }
                }
            }
            else
            {
                UnityEngine.Debug.Log("load failed, key doesnt exist");
            }

        }

    }
}
