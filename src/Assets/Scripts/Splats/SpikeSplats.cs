/*
 * Shows paint marks on a spike when a blob hits it. Contacts close to the parent's position show
 * the blade splat, and farther contacts show the tip splat. Each mark takes the blob's colour on
 * its first hit and mixes later colours into the stored colour.
 */
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.Splats
{
    public class SpikeSplats : BaseObject
    {
        public SpriteRenderer tipSplat;
        public SpriteRenderer bladeSplat;

        private BlobColor _currentTipColor;
        private BlobColor _currentBladeColor;
        private Vector2 _centerPoint;
        private float _distanceForTipSplat = 2f;

        private void Start()
        {
            _centerPoint = transform.parent.transform.position;
            // The threshold is fixed once from the x lossy scale; for example, a scale of 1.5
            // turns 2 into 3 units.
            _distanceForTipSplat = _distanceForTipSplat * transform.lossyScale.x;

        }

        public void OnCollisionEnter2D(Collision2D collision)
        {
            BaseBlob b = collision.gameObject.GetComponent<BaseBlob>();
            if (b)
            {
                // Only the first contact point decides which splat is shown.
                if (Vector2.Distance(collision.contacts[0].point, _centerPoint) < _distanceForTipSplat)
                {
                    ShowBladeSplat(b.CurrentColor);
                }
                else
                {
                    ShowTipSplat(b.CurrentColor);
                }
            }
        }

        private void ShowTipSplat(BlobColor bc)
        {
            if (!tipSplat.gameObject.activeInHierarchy)
            {
                _currentTipColor = bc;
                tipSplat.gameObject.SetActive(true);
                tipSplat.color = bc.GetColor();
            }
            else
            {
                // Mixing into the stored colour makes repeated hits accumulate, whereas the first
                // activation stores the plain colour.
                _currentTipColor = bc.MixWith(_currentTipColor);
                tipSplat.color = _currentTipColor.GetColor();

            }
        }
        private void ShowBladeSplat(BlobColor bc)
        {
            if (!bladeSplat.gameObject.activeInHierarchy)
            {
                _currentBladeColor = bc;
                bladeSplat.gameObject.SetActive(true);
                bladeSplat.color = bc.GetColor();
            }
            else
            {
                _currentBladeColor = bc.MixWith(_currentBladeColor);
                bladeSplat.color = _currentBladeColor.GetColor();

            }
        }

    }
}
