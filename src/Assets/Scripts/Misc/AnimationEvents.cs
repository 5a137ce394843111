/*
 * Relays a parameterless call into an event, raising OnAnimationFinished for each subscriber; when
 * there are no subscribers the null check skips the call.
 */
using UnityEngine;

namespace Assets.Scripts.Misc
{
    public class AnimationEvents : MonoBehaviour
    {

        public delegate void AnimationFinishedEventHandler();

        public event AnimationFinishedEventHandler OnAnimationFinished;

        public void AnimationComplete()
        {
            if(OnAnimationFinished != null)
            {
                OnAnimationFinished();
            }
        }
    }
}
