/*
 * Pulses the object's scale while enabled: each frame a coroutine sets it to baseScale plus
 * |sin(unscaled time)| + 0.001 on every axis, so the pulse keeps running when the game's time
 * scale is lowered.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components
{
	public class ScaleAnimation : MonoBehaviour
	{
		private bool _animating;
		public Vector3 baseScale = Vector3.one;

		void OnEnable()
		{
			_animating = true;
			StartCoroutine(Animate());
		}

		void OnDisable()
		{
			_animating = false;
		}

		IEnumerator Animate()
		{
			while (_animating)
			{ 
				SetScale(Vector3.one * (Mathf.Abs(Mathf.Sin(Time.unscaledTime)) + 0.001f));
				yield return null;
			}

			SetScale(Vector3.one);
		}

		void SetScale(Vector3 scale)
		{
			transform.localScale = baseScale + scale;
		}
	}
}
