/*
 * Restarts the Animator's "Mole" state from its beginning after a random delay of 1 to 6 whole
 * seconds.
 */
using UnityEngine;

namespace Assets.Scripts.Animations
{ 
    public class MoleAnimation : MonoBehaviour
    {
        public Animator mole;

        public void StartMole()
        {
            Invoke("Play", Random.Range(1, 7));
        }

        void Play()
        {
            mole.Play("Mole", -1, 0);
        }
    }
}
