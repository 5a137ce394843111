/*
 * Drives a lever from hits on its sponge trigger. Each hit stores the blob colour and faces the
 * lever by the hit direction. A hit then either resets the lever at once, for Water, or plays the
 * activate animation with a reset scheduled three seconds later. Animation events play the
 * particles, and Reset can tint them with the last hit colour.
 */
using System.Collections;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components;
using UnityEngine;

namespace Assets.Scripts.Items
{
    public class Lever : BaseItem  , IManageZIndex
    {
        #region Private

        [Header("Movement/Animation")] 
        [SerializeField] private Animator _animator;

        [Header("Switch")] 
        [SerializeField] private Sponge _spongeTrigger;

        [Header("Particles")] 
        [SerializeField] private ParticleSystem _spongeParticles;
        [SerializeField] private ParticleSystem _splashParticlesForwards;
        [SerializeField] private ParticleSystem _splashParticlesBackwards;

        [SerializeField] private bool _resetReleasesColor = true;

        /// <summary>
        /// Reference pose for the facing check, captured on every enable, so the rotation at that
        /// moment becomes the reference.
        /// </summary>
        private Quaternion _startingRot;

        private BlobColor _currentColor;
        private Direction _leverDirection;
        private Coroutine _resetTimer;
        #endregion

        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Lever);
        }

        private void OnEnable()
        {
            // Subscribed on enable and removed on disable, so a disabled lever ignores sponge
            // hits.
            _spongeTrigger.OnSpongeHit += SpongeHitByBlob;

            _startingRot = transform.rotation;
        }


        private void OnDisable()
        {
            _spongeTrigger.OnSpongeHit -= SpongeHitByBlob;
        }


        #region Behaviour


        private void SpongeHitByBlob(BlobColor blobColor, Vector2 direction)
        {
            // Stored before the Water check, so a Water hit also becomes the colour Reset uses for
            // tinting.
            _currentColor = blobColor;

            // A hit moving right, as seen from the starting pose, turns the lever to that pose
            // mirrored by 180 degrees about Y; otherwise it returns to the starting pose.
            if ((Quaternion.Inverse(_startingRot) * direction).x > 0)
            {
                transform.rotation = _startingRot * Quaternion.Euler(0, 180, 0);
            }
            else
            {
                transform.rotation = _startingRot;
            }

            if (blobColor == BlobColor.Water)
            {
                Reset();
                return;
            }

            _animator.Play("Lever_Activate_Left");

            // A new hit restarts the timer, so the lever resets three seconds after the last hit.
            if (_resetTimer != null)
                StopCoroutine(_resetTimer);
            _resetTimer = StartCoroutine(DelayAndReset(3f));
        }

        #endregion


        #region Animation handling

        private void AnimEventStandby()
        {
        }


        private void AnimEventActivated()
        {
        }


        private void AnimEventResetting()
        {
        }


        private void AnimEventSplashForwards()
        {
            _spongeParticles.Play();
            // Calls ResetColor on the sponge at the moment its particles start.
            _spongeTrigger.ResetColor();
        }


        private void AnimEventSplashBackwards()
        {
        }


        private void AnimEventFinalSplash()
        {
            _splashParticlesForwards.Play();
        }


        #endregion

        private void Reset()
        {
            _animator.Play("Lever_Reset_Left");
            
            if(_resetReleasesColor)
            {
                // Applied after the reset animation starts, so the new colour shows on particles
                // played later by the animation's splash events.
                _spongeParticles.startColor = _currentColor.GetColor();
                _splashParticlesForwards.startColor = _currentColor.GetColor();
                _splashParticlesBackwards.startColor = _currentColor.GetColor();
            }
        }

        private IEnumerator DelayAndReset(float t)
        {
            // WaitForSeconds counts scaled time, so slowing or pausing the time scale also delays
            // the reset.
            yield return new WaitForSeconds(t);
            Reset();
        }
    }
}
