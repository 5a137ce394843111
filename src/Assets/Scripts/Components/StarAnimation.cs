/*
 * Shows or hides a UI image. Showing starts it at 0.01 scale and grows it to full size over half a
 * second of unscaled time, with isAnimating true while it grows.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
	public class StarAnimation : MonoBehaviour
	{
		[HideInInspector]
		public bool isAnimating;

		public bool IsShowing
		{
			get { return _img.enabled; }
		}

		private RectTransform _rect;
		private Image _img;

		private Vector3 _startScale = new Vector3(0.01f,0.01f,0.01f);
		private Vector3 _finalScale = new Vector3(1, 1, 1);

		private float _speed = 2;

		/// <summary>
		/// SetShowing and IsShowing use these cached components, so they must not run before Start.
		/// </summary>
		void Start()
		{
			_rect = GetComponent<RectTransform>();
			_img = GetComponent<Image>();
		}

		public void SetShowing(bool shouldShow)
		{
			_img.enabled = shouldShow;
			// A hidden star is left at full scale.
			_rect.localScale = shouldShow ? _startScale : _finalScale;

			if (shouldShow)
			{
				StartCoroutine(Show());
			}
		}

		IEnumerator Show()
		{
			float amt = 0;
			isAnimating = true;
			// Example: at speed 2 amt reaches 1 after 0.5 unscaled seconds; Lerp clamps amt above
			// 1, so the last frame lands on the final scale.
			while (amt < 1)
			{
				amt += _speed * Time.unscaledDeltaTime;
				_rect.localScale = Vector3.Lerp(_startScale, _finalScale, amt);

				yield return null;
			}

			isAnimating = false;
		}
	}
}
