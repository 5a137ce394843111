/*
 * Base for level tutorials, holding flags for progress, pause and whether it may be interrupted,
 * which starts as true. Init does nothing, and Pause and UnPause only set the pause flag;
 * subclasses may override all three.
 */
using UnityEngine;


namespace Assets.Scripts.Misc
{
    public class LevelTutorial : MonoBehaviour
    {
        private bool _inProgress;
        private bool _paused;
        private bool _interuptable = true;

        public bool InProgress
        {
            get { return _inProgress; }
            set { _inProgress = value; }
        }
        public bool Interuptable
        {
            get { return _interuptable; }
            set { _interuptable = value; }
        }
        public bool Paused
        {
            get { return _paused; }
            set { _paused = value; }
        }

        public virtual void Init()
        {}
        public virtual void Pause()
        {
            Paused = true;
        }
        public virtual void UnPause()
        {
            Paused = false;
        }
    }
}
