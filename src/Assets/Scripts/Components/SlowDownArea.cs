/*
 * Slows game time when a qualifying body enters this trigger, and restores it later. A body
 * qualifies in one of two ways: it is the one collider set in triggerOnObjectOnly, or it is on the
 * Blobs layer, is not held, and matches the parent Colorable's colour unless requireColorMatch is
 * off. SlowDown asks LevelManager for a time scale that gets smaller as the body moves faster, and
 * records the body. Reset sets the scale back to 1 when the body leaves or is destroyed, on
 * ResetNow, or after 0.4 seconds.
 */
using System.Collections;
using Assets.Scripts.Blobs;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Components
{
	public class SlowDownArea : MonoBehaviour
	{
		public bool requireColorMatch = true;

		public Collider2D triggerOnObjectOnly;
		public bool destroyAfterUse;

		public float timeScale = 0.1f;
		public float resetDelay = 0.01f;

		public bool isInstant;
		public bool playSound = true;
		
		/// <summary>
		/// Reference speed at which the slowed scale equals timeScale exactly.
		/// </summary>
		private float _refMagnitude = 8;

		private Colorable _parent;

		private bool _isTimeSlowed;

		/// <summary>
		/// Stays zero when triggerOnObjectOnly is unset, and OnTriggerEnter2D reads zero as the
		/// Blobs-layer rule.
		/// </summary>
		private int _triggerId;
		private Collider2D _triggeredBy;

		void Start()
		{
			_parent = GetComponentInParent<Colorable>();

			if (triggerOnObjectOnly)
			{
				_triggerId = triggerOnObjectOnly.GetInstanceID();
			}
		}

		void Update()
		{
			// Unity's overloaded null check makes a destroyed collider equal null, so a body
			// destroyed inside the area still gets time restored; Reset clears _isTimeSlowed
			// before its first yield, so this starts it once.
			if (_isTimeSlowed && _triggeredBy == null)
			{
				StartCoroutine(Reset());
			}
		}

		void OnTriggerEnter2D(Collider2D collidedWith)
		{
			if (_triggerId != 0)
			{
				if (collidedWith.GetInstanceID() == _triggerId)
				{
					SlowDown(collidedWith, collidedWith.attachedRigidbody.velocity.magnitude);
				}
			}
			else if (collidedWith.gameObject.layer == LayerMask.NameToLayer("Blobs"))
			{
				BaseBlob blob = collidedWith.GetComponent<BaseBlob>();
				// With no Colorable parent, any collider on the Blobs layer triggers the slowdown, so
				// the speed is read from the collider's body rather than from a blob.
				if (_parent == null || (blob != null && ((blob.CurrentColor == _parent.CurrentColor) || !requireColorMatch) && !blob.IsHeld)) 
				{
					SlowDown(collidedWith, collidedWith.attachedRigidbody.velocity.magnitude);
				}
			}
		}

		void OnTriggerExit2D(Collider2D collidedWith)
		{
			if (collidedWith == _triggeredBy)
			{
				// Reset clears _triggeredBy at once, so a later exit by the same collider no
				// longer matches and cannot reset twice.
				StartCoroutine(Reset());
				if (playSound)
				{
					Manager.Audio.PlayFailure();
				}
			}
		}

		void SlowDown(Collider2D collidedWith, float magnitude)
		{
			Manager.LevelManager.SetTime(GetScaledTime(magnitude), !isInstant, false, false);
			Manager.InputManager.SetFollowing(gameObject, false);
			if (playSound)
			{
				Manager.Audio.PlaySlowDownSound();
				Manager.Audio.PlayBuildUp();
			}
			_isTimeSlowed = true;
			_triggeredBy = collidedWith;

			// WaitForSeconds counts scaled time, so if the time scale has been lowered this wait
			// lasts longer in real time.
			StartCoroutine(WaitAndReset());
		}

		/// <summary>
		/// Faster objects get a smaller time scale so the slowdown feels about the same. Example:
		/// timeScale 0.1, reference 8, speed 16 gives 0.05. A body at rest leaves the scale at 1.
		/// </summary>
		float GetScaledTime(float magnitude)
		{
			float val = timeScale * _refMagnitude;
			val /= magnitude;

			return magnitude > 0f ? val : 1f;
		}

		public void ResetNow()
		{
			if (_isTimeSlowed)
			{
				StartCoroutine(Reset());
			}
		}

		IEnumerator WaitAndReset()
		{
			yield return new WaitForSeconds(0.4f);
			if (_isTimeSlowed)
			{
				yield return Reset();
			}
		}

		IEnumerator Reset()
		{
			_isTimeSlowed = false;
			_triggeredBy = null;

			Manager.LevelManager.SetTime(1, true, false, false);
			if (playSound)
			{
				Manager.Audio.StopDrums();
			}

			// The input position is reset only after this short delay, once the time scale has
			// been set back to 1.
			yield return new WaitForSeconds(resetDelay);

			Manager.InputManager.ResetPosition(false);
			
			if (destroyAfterUse)
			{
				// Disabling the collider keeps the area from triggering again.
				GetComponent<Collider2D>().enabled = false;
			}
		}
	}
}
