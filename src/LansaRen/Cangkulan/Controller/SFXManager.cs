/*
 * Plays sound effects from an inspector array indexed by the SFX value, through a static Instance
 * set by the first manager to wake. Each call goes through GetSource, so a value past the end of
 * the array is silently ignored. PlaySound and StopSoundLoop clear the loop flag, and
 * PlaySoundLoop sets it.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Sound effects, one AudioSource per SFX value (Sounds[(int)sfx]), kept across scenes.
    /// </summary>
    public class SFXManager : MonoBehaviour
    {
        public AudioSource[] Sounds;

        private static SFXManager _instance;

        public static SFXManager Instance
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

        public void PlaySound(SFX sfx)
        {
            AudioSource source = GetSource(sfx);
            if (source != null)
            {
                // Play restarts a source that is already playing, so a one-shot cuts off a running
                // loop of the same value.
                source.loop = false;
                source.Play();
            }
        }

        public void PlaySoundLoop(SFX sfx)
        {
            AudioSource source = GetSource(sfx);
            if (source != null)
            {
                source.loop = true;
                source.Play();
            }
        }

        public void StopSoundLoop(SFX sfx)
        {
            AudioSource source = GetSource(sfx);
            if (source != null)
            {
                source.loop = false;
                source.Stop();
            }
        }

        /// <summary>
        /// Null when the inspector array has no source for the value.
        /// </summary>
        private AudioSource GetSource(SFX sfx)
        {
            int index = (int)sfx;
            // For example, index 3 on a 3-element array returns null instead of throwing.
            if (Sounds == null || index >= Sounds.Length)
            {
                return null;
            }
            return Sounds[index];
        }
    }
}
