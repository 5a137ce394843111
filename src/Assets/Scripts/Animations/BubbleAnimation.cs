/*
 * Restarts the Animator's "Bubbles" state from its beginning after a random delay of 1 to 6 whole
 * seconds.
 */
using UnityEngine;

namespace Assets.Scripts.Animations
{
    public class BubbleAnimation : MonoBehaviour
    {
        public Animator bubble;

        public void StartBubbles()
        {
            Invoke("Play", Random.Range(1, 7));
        }

        void Play()
        {
            bubble.Play("Bubbles", -1, 0);
        }
    }
}
