using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Background music: Source loops the clip of the BGM asked for (Musics[(int)bgm]). Sits on
    /// an "Audio"-tagged object, so SettingManager sets its volume. Kept across scenes.
    /// </summary>
    public class BGMManager : MonoBehaviour
    {
        public AudioSource Source;
        public AudioClip[] Musics;

        private static BGMManager _instance;

        public static BGMManager Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// The music already playing goes on without restarting.
        /// </summary>
        public void PlaySound(BGM bgm)
        {
            int index = (int)bgm;
            if (Musics == null || index >= Musics.Length)
            {
                return;
            }
            if (Source.clip == Musics[index] && Source.isPlaying)
            {
                return;
            }
            Source.clip = Musics[index];
            Source.loop = true;
            Source.Play();
        }
    }
}
