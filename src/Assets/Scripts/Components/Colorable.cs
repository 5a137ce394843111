/*
 * Keeps an object's paint colour and shows it on its own or a child's sprite renderer, either at
 * once or fading in over half a second. Every way of setting the colour goes through
 * SetSpriteColor, which calls OnColorChanged after the renderer is painted or the fade starts.
 * Undo records store the colour, and restoring repaints only when the colour differs.
 */
using System;
using System.Collections;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.Components
{
	/// <summary>
	/// An object with a paint colour shown on its sprite. Colours mix through
	/// BlobColorExtensions.MixWith; every repaint raises OnColorChanged.
	/// </summary>
	public class Colorable : BaseObject
	{
		/// <summary>
		/// Length of a fade; each frame adds deltaTime / 0.5, so at 60 fps a fade takes about 30
		/// frames.
		/// </summary>
		private const float LerpSeconds = 0.5f;

		[SerializeField]
		private BlobColor _currentColor;

		protected SpriteRenderer _renderer;
		protected float alpha = 1f;

		public Action OnColorChanged;

		public BlobColor CurrentColor
		{
			get { return _currentColor; }
			set { _currentColor = value; }
		}

		public override void Start()
		{
			SetSpriteColor(alpha);
		}

		public void SetColor(BlobColor newColor, float newAlpha = 1f, bool lerpColor = false)
		{
			CurrentColor = newColor;
			SetSpriteColor(newAlpha, lerpColor);
		}

		public void SetColor(BlobColor newColor, bool lerpColor)
		{
			SetColor(newColor, 1f, lerpColor);
		}

		public virtual void SetSpriteColor(float newAlpha = 1f, bool lerpColor = false)
		{
			alpha = newAlpha;
			if (!_renderer)
			{
				_renderer = GetComponent<SpriteRenderer>() ?? GetComponentInChildren<SpriteRenderer>();
			}
			Color target = CurrentColor.GetColor();
			target.a = newAlpha;
			// A coroutine cannot run on an inactive object, so an inactive one is painted at once
			// instead.
			if (lerpColor && isActiveAndEnabled)
			{
				StartCoroutine(LerpColor(target));
			}
			else if (_renderer)
			{
				_renderer.color = target;
			}
			if (OnColorChanged != null)
			{
				OnColorChanged();
			}
		}

		private IEnumerator LerpColor(Color target)
		{
			Color start = _renderer.color;
			float amount = 0f;
			while (amount < 1f)
			{
				amount += Time.deltaTime / LerpSeconds;
				_renderer.color = Color.Lerp(start, target, amount);
				yield return null;
			}
		}

		/// <summary>
		/// The first object takes the mix of both colours.
		/// </summary>
		public static void MixObjects(Colorable target, Colorable other, bool lerp = false)
		{
			// The target keeps its own alpha, so mixing changes only its colour.
			target.SetColor(target.CurrentColor.MixWith(other.CurrentColor), target.alpha, lerp);
		}

		public override void AddRecordData()
		{
			base.AddRecordData();
			CurrentBuilder.color = CurrentColor;
		}

		public override void RestoreRecordData()
		{
			base.RestoreRecordData();
			if (CurrentColor != CurrentBuilder.color)
			{
				SetColor(CurrentBuilder.color, alpha);
			}
		}
	}
}
