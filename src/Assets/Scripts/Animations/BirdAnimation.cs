/*
 * Restarts the Animator's "Bird" state from its beginning after a random delay of 1 to 6 whole
 * seconds.
 */
using UnityEngine;

namespace Assets.Scripts.Animations
{ 
    public class BirdAnimation : MonoBehaviour
    {
        public Animator bird;

        public void StartBird()
        {
            Invoke("Play", Random.Range(1, 7));
        }

        void Play()
        {
            bird.Play("Bird", -1, 0);
        }
    }
}
