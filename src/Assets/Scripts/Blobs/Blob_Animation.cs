using System.Collections;
using Assets.Scripts.Enums;
using UnityEngine;

namespace Assets.Scripts.Blobs
{
    /// <summary>
    /// The blob's animation controller, on a child of the blob: plays the state's clip, sets the
    /// walking speed, the hands and the stretched butt while aiming. After catching a rope the
    /// blob holds still until the catch is over, then walks and can be grabbed again.
    /// </summary>
    public class Blob_Animation : MonoBehaviour
    {
        public float walkSpeed = 1f;
        public float catchSeconds = 0.5f;
        public Transform butt;

        [HideInInspector]
        public float startTime;

        private Animator _anim;
        private BaseBlob _blob;
        private BlobAnimationState _state;
        private bool _allowMovement = true;
        private float _buttOffsetY;

        public Animator Anim
        {
            get
            {
                if (!_anim)
                {
                    _anim = GetComponent<Animator>();
                }
                return _anim;
            }
        }

        private BaseBlob Blob
        {
            get
            {
                if (!_blob)
                {
                    _blob = GetComponentInParent<BaseBlob>();
                }
                return _blob;
            }
        }

        /// <summary>
        /// Walking speed along a rope; nothing while a catch holds the blob.
        /// </summary>
        public float MovementSpeed
        {
            get { return _allowMovement ? walkSpeed : 0f; }
        }

        public float ButtOffsetY
        {
            get { return _buttOffsetY; }
            set
            {
                _buttOffsetY = value;
                if (butt)
                {
                    butt.localPosition = new Vector3(butt.localPosition.x, value, butt.localPosition.z);
                }
            }
        }

        public void SetHeld(bool held)
        {
            SetState(held ? BlobAnimationState.Stretch : BlobAnimationState.Walk);
        }

        public void SetState(BlobAnimationState state, bool force = false)
        {
            if (state == _state && !force)
            {
                return;
            }
            _state = state;
            if (state == BlobAnimationState.CatchRope || state == BlobAnimationState.LandOnRope)
            {
                _allowMovement = false;
                StopAllCoroutines();
                StartCoroutine(Catch());
            }
            if (Anim)
            {
                Anim.Play(state.ToString(), -1, 0f);
            }
        }

        /// <summary>
        /// Walks, optionally restarting the walk clip; resetting the skin puts the hands and the
        /// butt back.
        /// </summary>
        public void Walk(bool restart, bool resetSkin)
        {
            SetState(BlobAnimationState.Walk, restart);
            if (resetSkin)
            {
                ShowHands(false);
                ButtOffsetY = 0f;
            }
        }

        public void ShowHands(bool show)
        {
            Blob.HandOne.SetActive(show);
            Blob.HandTwo.SetActive(show);
        }

        /// <summary>
        /// Ends a catch or landing: the blob walks again and can be grabbed.
        /// </summary>
        public void AnimAllowMovement()
        {
            _allowMovement = true;
            Blob.CanBeSelected = true;
            if (_state == BlobAnimationState.CatchRope || _state == BlobAnimationState.LandOnRope)
            {
                SetState(BlobAnimationState.Walk);
            }
        }

        private IEnumerator Catch()
        {
            yield return new WaitForSeconds(catchSeconds);
            AnimAllowMovement();
        }
    }
}
