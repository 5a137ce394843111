/*
 * Colors and fills a sponge when a blob hits it, and notifies listeners through `OnSpongeHit`. The
 * first blob collision latches `_wasHit`, pushes `parentBody` with the blob's last velocity, and
 * tints the fill sprite with the blob's color. It then starts `Fill`, whose end calls `Reset`.
 * That clears the latch and recolors the sponge to the hit color. Undo data keeps that color and
 * whether any fill remains.
 */
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Items
{
	public class Sponge : Colorable, IManageZIndex
	{
		#region Private Variables

		[SerializeField]
		private float _fillSpeed = 400f;


		private bool _wasHit;
		private float _fillAmount;
		private BlobColor _foregroundColor;
		private BlobColor _backgroundColor;

		#endregion

		#region Public Variables

		public BalloonGroup parentBody;

		[Header("Fill Sprite")]
		[SerializeField]
		private SpriteRenderer _fillRenderer;

		#endregion

		#region Unity Events

		public void ManageZIndex()
		{
			SetZIndex(ObjectName.Sponge);
		}

		public override void Awake()
		{
			base.Awake();
			_fillRenderer.material.SetFloat("_FillY", _fillAmount);
			_foregroundColor = BlobColor.White;
			_backgroundColor = CurrentColor;
		}

		private void OnCollisionEnter2D(Collision2D other)
		{
			// Later hits are ignored until `Reset` clears the flag.
			if (_wasHit) return;
			if (other.gameObject.layer == LayerMask.NameToLayer("Blobs"))
			{
				_wasHit = true;
				var blob = other.gameObject.GetComponent<BaseBlob>();
				if (parentBody)
				{
					parentBody.AddForce(blob.PrevFrameVelocity);
				}

				_foregroundColor = blob.CurrentColor;
                _fillRenderer.color = _foregroundColor.GetColor();
				StartCoroutine(Fill());
				if (OnSpongeHit != null)
				{
                    // The blob's travel is passed in world space, as the sponge turns with a lever
                    // that an earlier hit mirrored.
                    OnSpongeHit(blob.CurrentColor, blob.DirOfTravel);
				}
			}
		}

		public void Reset()
		{
			_wasHit = false;
			SetColor(_foregroundColor);
		}

        public void ResetColor()
        {
            SetColor(_backgroundColor);
            StartCoroutine(Empty());
        }
		#endregion

		#region Fill/Empty

		private IEnumerator Fill()
		{
			while (_fillAmount < 1)
			{
				// With the default speed of 400 and a 0.016 s frame, one step adds 6.4. The fill
				// therefore completes in a single frame, and `_fillAmount` overshoots past 1.
				_fillAmount += _fillSpeed*Time.deltaTime;
				_fillRenderer.material.SetFloat("_FillY", _fillAmount);
				yield return null;
			}

			Reset();
		}

		private IEnumerator Empty()
		{
			while (_fillAmount > 0)
			{
				_fillAmount -= _fillSpeed*Time.deltaTime;
				_fillRenderer.material.SetFloat("_FillX", 1f - _fillAmount);
				yield return null;
			}

			_fillAmount = 0;
			_fillRenderer.material.SetFloat("_FillY", _fillAmount);
			_fillRenderer.material.SetFloat("_FillX", _fillAmount);
		}
		#endregion

		public delegate void SpongeHit(BlobColor blobColor, Vector2 direction);

		public SpongeHit OnSpongeHit;

		#region Level Creator Functions

		public override void AddRecordData()
		{
			// `used` is true whenever any fill remains. Emptying returns it to exactly 0.
			CurrentBuilder.color = _foregroundColor;
			CurrentBuilder.used = _fillAmount > 0;
		}

		public override void RestoreRecordData()
		{
            _foregroundColor = CurrentBuilder.color;
            Reset();
			// If the sponge is filled now but was clean at the restored step, it returns to its
			// starting color and drains.
			if (_fillAmount > 0 && !CurrentBuilder.used)
			{
				ResetColor();
			}
		}
		#endregion
	}
}
