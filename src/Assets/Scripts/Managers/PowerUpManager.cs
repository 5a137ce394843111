/*
 * Runs power-ups chosen by name. The clone power-up is armed first and then waits: while armed it
 * reports that it intercepts blob input, and the next blob passed to ProcessBlob is copied, which
 * disarms it. The tutorial and undo power-ups run at once through the playback and undo services
 * and leave nothing armed.
 */
using UnityEngine;
using Assets.Scripts.Blobs;
using Assets.Scripts.Enums;

namespace Assets.Scripts.Managers
{
    public class PowerUpManager : MonoBehaviour
    {
        private bool _isActive;
        private bool _interuptsBlobInput;
        private string _powerUp;

        public GameObject blobPrefab;

        private float _slowObstacleTimeTo = 0.3f;
        private int _secondsSlowed = 20;

        public bool InteruptsBlobInput
        {
            get { return _interuptsBlobInput; }
        }
        public bool IsActive
        {
            get { return _isActive; }
        }

        public void ActivatePowerUp(string name)
        {
            // Set before the switch, so a name that matches no case stays active with no action
            // attached.
            _isActive = true;
            _powerUp = name;
            switch (name)
            {
                case "cloneMachine":
                    ActivateClone(); break;
                case "tutorial":
                    ActivateTutorial();break;
                case "undo":
                    ActivateUndo();break;
            }
        }

        public bool ProcessBlob(BaseBlob b)
        {
            // Returns true only when an armed clone consumed this blob, telling the caller the
            // input was used up; otherwise the blob is left alone.
            if (_isActive && _powerUp.Equals("cloneMachine"))
            {
                _interuptsBlobInput = false;
                Clone(b);
                _isActive = false;
                _interuptsBlobInput = false;
                return true;
            }
            return false;
        }
        public BaseBlob Clone(BaseBlob blob)
        {
            return Clone(blob, blob.CurrentColor);
        }
        public BaseBlob Clone(BaseBlob blob, BlobColor blobColor)
        {
            GameObject blobGO = Instantiate(blobPrefab);
            BaseBlob clonedBlob = blobGO.GetComponent<BaseBlob>();
            // The clone moves right when the source moves left; for any other direction, e.g.
            // Right, it moves left.
            if (blob.movingInDirection == Direction.Left)
            {
                clonedBlob.movingInDirection = Direction.Right;
            }
            else
            {
                clonedBlob.movingInDirection = Direction.Left;
            }
            // Parenting with worldPositionStays false keeps the prefab's local values, then the
            // world position is copied so the clone appears exactly on the source.
            clonedBlob.transform.SetParent(blob.transform.parent, false);
            clonedBlob.transform.position = blob.transform.position;

            clonedBlob.Size = blob.Size;

            clonedBlob.CurrentColor = blobColor;
            clonedBlob.Anim.Anim.enabled = true;
            return clonedBlob;
        }
        private void ActivateClone()
        {
            _interuptsBlobInput = true;
        }
        private void ActivateTutorial()
        {
            Manager.Playback.PlayWalkthrough();
            _isActive = false;
        }
        private void ActivateUndo()
        {
            Manager.UndoManager.UndoAll();
            _isActive = false;
        }
    }
}
