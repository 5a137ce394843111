/*
 * Snapshot-based undo over registered objects. Each blob-fired event raises the step counter and
 * asks every registered object to record its state under that step. UndoAll restores the objects
 * from the current step and steps back by one. The level's undo button is switched on after
 * recording and off when no steps remain. Registrations and removals are queued and applied only
 * between iterations.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;

namespace Assets.Scripts.Managers
{
    public class UndoManager : UnityEngine.MonoBehaviour
    {
        private bool _iterating;
        private int _currentStepIndex;
        private List<BaseObject> _objects = new List<BaseObject>();
        private List<BaseObject> _objToAdd = new List<BaseObject>();
        private List<BaseObject> _objToRemove = new List<BaseObject>();

        void Start()
        {
            Manager.Events.OnBlobFiredEvent += RecordAll;
        }
        void OnDestroy()
        {
            Manager.Events.OnBlobFiredEvent -= RecordAll;
        }
        public void Register(BaseObject bo)
        {
            // Queued rather than added directly, because changing _objects inside a foreach over
            // it would throw.
            _objToAdd.Add(bo);
            UpdateLists();
        }
        public void Remove(BaseObject bo)
        {
            _objToRemove.Add(bo);
            UpdateLists();
        }
        public void Clear()
        {
            _objects.Clear();
            _objToAdd.Clear();
            _objToRemove.Clear();
            _iterating = false;
            _currentStepIndex = 0;
        }
        public void UndoAll()
        {
            // Nothing has been recorded before the first fire, so there is nothing to restore.
            if (_currentStepIndex < 1 ) { return; }
            _iterating = true;
            foreach (BaseObject obj in _objects)
            {
                // Restores the snapshot with the current index, e.g. after two fires step 2 is
                // restored and the counter then drops to 1.
                obj.RestoreObject(_currentStepIndex);
            }
            _currentStepIndex--;
            _iterating = false;
            if(_currentStepIndex < 1)
            {
                Manager.LevelManager.levelUI.SetUndoActive(false);
            }
        }

        void RecordAll()
        {
            _iterating = true;
            _currentStepIndex++;
            foreach (BaseObject obj in _objects)
            {
                obj.RecordObject(_currentStepIndex);
            }
            _iterating = false;
            Manager.LevelManager.levelUI.SetUndoActive(true);
        }
        void UpdateLists()
        {
            if (_iterating)
            {
                // While a loop over _objects runs, applying the queued changes would break it, so
                // the update is retried 0.01 s later through Invoke by method name.
                Invoke("UpdateLists", 0.01f);
                return;
            }
            foreach (BaseObject a in _objToAdd)
            {
                _objects.Add(a);
            }
            foreach (BaseObject r in _objToRemove)
            {
                _objects.Remove(r);
            }
            _objToAdd.Clear();
            _objToRemove.Clear();
        }
    }   
}
