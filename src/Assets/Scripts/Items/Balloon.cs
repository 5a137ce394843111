/*
 * Draws one balloon of a BalloonGroup: each frame a LineRenderer string runs from the balloon's
 * base to an attached sponge. The first blob to hit it pushes the group with that blob's
 * previous-frame velocity and takes the blob's color, and any non-blob hit is handed to the group.
 */
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.Items
{
    public class Balloon : Colorable, IManageZIndex
    {
        [Tooltip("Should this balloon not collide with the others?")]
        public bool ignoreOthers;
        public float shadeDarkerBy = 0.1f;
        public bool shadeDarker;
        public Collider2D balloonCollider;
        public Transform balloonBase;
        public Transform attachedSponge;

        private Vector3 _attachStringPos;
        private LineRenderer _balloonString;
        public BalloonGroup parentBody;
        private bool _wasHit;
        
        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Sponge);
        }

        void Start()
        {
            base.Start();

            if (shadeDarker)
                SetColor(CurrentColor, 1f, false);
            _balloonString = GetComponent<LineRenderer>();
        }

        void Update()
        {
            _attachStringPos = attachedSponge.position;
            // Moves the string's sponge end 0.01 along z from the sponge's own depth.
            _attachStringPos.z += 0.01f;
            _balloonString.SetPosition(0, balloonBase.position);
            _balloonString.SetPosition(1, _attachStringPos);
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Blobs"))
            {
                // Nothing here clears _wasHit, so only the first blob hit pushes and recolors the
                // balloon.
                if(_wasHit)
                    return;
                _wasHit = true;
                var blob = other.gameObject.GetComponent<BaseBlob>();
                parentBody.AddForce(blob.PrevFrameVelocity);
                SetColor(blob.CurrentColor, 1f, false);
            }
            else
            {
                parentBody.OnCollisionEnter2D(other);
            }      
        }

        public override void SetSpriteColor(float newAlpha = 1f, bool lerpColor = false)
        {
            var currentColor = CurrentColor.GetColor();
            // Alpha maps from 0–1 to a byte: 0.5 gives 127.
            currentColor.a = (byte)(newAlpha * 255f);

            if (shadeDarker)
            {
                // Each channel is scaled down by shadeDarkerBy and truncated: with 0.1, a channel
                // of 200 becomes 180.
                currentColor.r = (byte) (currentColor.r*(1f-shadeDarkerBy));
                currentColor.g = (byte) (currentColor.g*(1f-shadeDarkerBy));
                currentColor.b = (byte) (currentColor.b*(1f-shadeDarkerBy));
            }
                

            alpha = newAlpha;
            // The renderer is looked up here when not yet set, so the method works whenever it is
            // first called.
            if (!_renderer)
                _renderer = GetComponent<SpriteRenderer>();
            _renderer.color = currentColor;

            if (OnColorChanged != null)
                OnColorChanged();
        }
    }
}
