using System.Collections;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Items
{
    /// <summary>
    /// The paint splat a blob leaves on a wall: blobs of its colour pass through the wall there.
    /// A blob of another colour hitting it mixes its paint in.
    /// </summary>
    public class PaintSplashPortal : Colorable
    {
        [Tooltip("Radius of the splat at scale 1.")]
        public float radius = 1f;
        public Collider2D wallCollider;
        public RaySplat backgroundSplat;

        private int _spriteIndex;
        private float _scale = 1f;

        public int SpriteIndex
        {
            get { return _spriteIndex; }
        }

        /// <summary>
        /// The splat's radius at its full size.
        /// </summary>
        public float Size
        {
            get { return radius * _scale; }
        }

        public void SetSprite(int spriteIndex)
        {
            _spriteIndex = spriteIndex;
            if (!_renderer)
            {
                _renderer = GetComponent<SpriteRenderer>();
            }
            _renderer.sprite = SplatManager.GetSprite(spriteIndex);
        }

        public void StartGrowing(float scale)
        {
            _scale = scale;
            StartCoroutine(Grow(scale));
        }

        private IEnumerator Grow(float scale)
        {
            float amount = 0f;
            while (amount < 1f)
            {
                amount = Mathf.Clamp01(amount + Time.deltaTime / SplatManager.splatGrowthInSeconds);
                transform.localScale = Vector3.one * scale * amount;
                yield return null;
            }
        }

        /// <summary>
        /// An undone splat leaves the splat manager's list, so blobs no longer pass there.
        /// </summary>
        public override void DestroyObject()
        {
            SplatManager.RemovePortalSplat(this);
            base.DestroyObject();
        }

        /// <summary>
        /// A blob of another colour hit the wall inside this splat: its paint mixes in, and a
        /// brown mix is marked.
        /// </summary>
        public void TestBlob(BaseBlob blob, Vector2 point, Vector2 normal)
        {
            if (blob.CurrentColor == CurrentColor)
            {
                return;
            }
            MixObjects(this, blob, true);
            if (backgroundSplat)
            {
                backgroundSplat.UpdateColor(CurrentColor);
            }
            if (CurrentColor == BlobColor.Brown)
            {
                SplatManager.CreateWarningMarker(point);
            }
        }
    }
}
