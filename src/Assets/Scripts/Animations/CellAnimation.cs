/*
 * Restarts the Animator's "Cell" state from its beginning after a random delay of 1 to 6 whole
 * seconds.
 */
using UnityEngine;

namespace Assets.Scripts.Animations
{ 
    public class CellAnimation : MonoBehaviour
    {
        public Animator cell;

        public void StartCell()
        {
            Invoke("Play", Random.Range(1, 7));
        }

        void Play()
        {
            cell.Play("Cell", -1, 0);
        }
    }
}
