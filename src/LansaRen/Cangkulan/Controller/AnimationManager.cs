using System.Collections;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Coroutines that let the game flow wait for an animation.
    /// </summary>
    public class AnimationManager : MonoBehaviour
    {
        /// <summary>
        /// Fires the trigger and waits until the animator is back in idleState.
        /// </summary>
        public IEnumerator WaitTriggerAnimationDone(Animator anim, string trigger, string idleState)
        {
            anim.SetTrigger(trigger);
            yield return StartCoroutine(WaitAnimationDone(anim, idleState));
        }

        /// <summary>
        /// Waits at least one frame (the animator takes a trigger at its next update), then until
        /// the animator is in stateName. The wait never outlasts the state being played: an
        /// animator without clips (length 0) ends it after that first frame.
        /// </summary>
        public IEnumerator WaitAnimationDone(Animator anim, string stateName)
        {
            yield return null;
            float elapsed = 0;
            AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
            while (!info.IsName(stateName) && elapsed < info.length)
            {
                yield return null;
                elapsed += Time.deltaTime;
                info = anim.GetCurrentAnimatorStateInfo(0);
            }
        }
    }
}
