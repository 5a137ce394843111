/*
 * Drives a seesaw that launches a dormant blob. The blob sits on `_attachPoint` until a blob hits
 * `_spongeTrigger`. The sponge event plays the activate animation and registers the blob with the
 * level manager. An animation event later unparents the blob and fires it along `_fireInDir`. Undo
 * data records whether the seesaw was used. Restoring an unused state replays standby and `Init`
 * to reattach the blob.
 */
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Managers;
using LevelCreator;
using UnityEngine;

namespace Assets.Scripts.Items
{
    public class Seesaw : BaseItem, IManageZIndex
    {
        #region Private Variables

        /// <summary>
        /// Limits the capture of `_fireInDir` to the first `Init`, so later resets keep the
        /// original direction.
        /// </summary>
        private bool _firstRun = true;

		[Header("Movement/Animation")]
        [SerializeField]
        private Animator _animator;

        [Header("Switch")]
        [SerializeField]
        private Sponge _spongeTrigger;

        [Header("Attachments")]
        [SerializeField]
        private GameObject _attachedBlob;

        [SerializeField]
        private Transform _attachPoint;

        public Collider2D leverCollider;

        [SaveLC]
        public BlobColor colorToFire;

        private bool _wasUsed;
        private Vector3 _fireInDir;
        #endregion

        #region Public Variables

        public BaseBlob blob;

        #endregion

        #region Unity Events

        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Seesaw);
        }

        private void OnEnable()
        {
            _spongeTrigger.OnSpongeHit += SpongeHitByBlob;
        }

        private void OnDisable()
        {
            _spongeTrigger.OnSpongeHit -= SpongeHitByBlob;
        }

        /// <summary>
        /// `colorToFire` starts as the attached blob's own color. `UpdateAttached` is also invoked
        /// a millisecond later, re-applying that color after other objects have run their `Awake`.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            blob = _attachedBlob.GetComponent<BaseBlob>();
            colorToFire = blob.CurrentColor;
            blob.Anim.SetState(BlobAnimationState.Idle);
            blob.SetDormant(true, true);
            Invoke("UpdateAttached", 0.001f);
        }

        private void Start()
        {
            Init();
        }

        #endregion

        #region Private Functions

        private void Init()
        {
            blob.SetDormant(true, true);
            blob.Body.angularVelocity = 0f;
            blob.Anim.SetState(BlobAnimationState.Idle);

            UpdateAttached();

            _attachedBlob.transform.SetParent(_attachPoint, false);
            _attachedBlob.transform.localPosition = Vector3.zero;
            _attachedBlob.transform.localRotation = Quaternion.identity;

            var pos = _spongeTrigger.transform.localPosition;
            // The sponge sits at z = -15 when the seesaw's y rotation is near 0, and at z = 15
            // when it is mirrored, for example y = 180.
            pos.z = Mathf.Abs(transform.rotation.eulerAngles.y) < 1f ? -15 : 15;
            _spongeTrigger.transform.localPosition = pos;

            // The attach point is briefly turned to 49.6° so its world-space up can be stored as
            // the fire direction. Its rotation is then reset, leaving the blob upright.
            _attachPoint.localEulerAngles = new Vector3(0, 0, 49.6f);
            if (_firstRun)
            {
                _fireInDir = _attachPoint.up;
                _firstRun = false;
            }
            _attachPoint.localRotation = Quaternion.identity;

        }

        #endregion

        #region Public Functions

        public void UpdateAttachedBlobColor(BlobColor newColor)
        {
            colorToFire = newColor;
            UpdateAttached();
        }

        public void UpdateAttached()
        {
            blob.CurrentColor = colorToFire;
            blob.SetSpriteColor();
        }
        #endregion

        #region Animation

        private void SpongeHitByBlob(BlobColor blobColor, Vector2 direction)
        {
            // The launch does not happen here. It waits for `AnimEventActivated`, which the
            // activate animation calls.
            _animator.Play("Seesaw-activate");
            _wasUsed = true;
            Manager.LevelManager.AddBlob(blob);   
        }

        //Event on Animation_Standby
        private void AnimEventStandby()
        {
            if (_spongeTrigger != null)
            {
                _spongeTrigger.Reset();
            }
        }

        private void AnimEventActivated()
        {
            Debug.Log("Seesaw was activated!");
            // While a level is loading, the blob stays parented and dormant.
            if (LevelManager.isLoadingLevel)
            {
                return;
            }
            blob.transform.SetParent(null);
            blob.spritePivot.transform.localRotation = Quaternion.identity;
            blob.SetDormant(false, true);
            // The blob launches at speed 8 along the stored direction. `leverCollider` is passed
            // along with it.
            blob.Fire(_fireInDir*8f, leverCollider, false);
        }

        private void AnimEventResetting()
        {
        }

        private void Reset()
        {
            _wasUsed = false;
            _animator.Play("Seesaw-standby");
            Init();
        }
        #endregion

        #region LevelCreator

        public override void AddRecordData()
        {
            base.AddRecordData();
            CurrentBuilder.used = _wasUsed;
        }

        public override void RestoreRecordData()
        {
            base.RestoreRecordData();
            // A reset is needed only when the seesaw is used now but was not at the restored step.
            // It is delayed slightly rather than run inside the restore.
            if (!CurrentBuilder.used && _wasUsed)
            {
                Invoke("Reset", 0.0001f);
            }
        }
        #endregion
    }
}
