/*
 * Drives one star marker on a progress bar. SetPosition places it at a fraction between two x
 * positions and records that fraction. UpdateSpeed then speeds up its Animator as progress comes
 * within 0.1 of the star. SetState either starts the looping motion at a random point or plays the
 * hide animation and disables the star two seconds later.
 */
using System.Collections;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
	public class UIStar : MonoBehaviour
	{
		public Animator anim;
		public RectTransform rect;
		public Image img;

		[HideInInspector]
		public bool isAgitated;

		/// <summary>
		/// Fraction of the bar where the star sits, set by SetPosition and compared against
		/// progress in UpdateSpeed.
		/// </summary>
		private float _percentagePlacement;
		private float _baseSpeed = 1;
		private float _speedBoost = 8;
		private float _startBoost = 0.1f;
		
		public void SetState(bool isFull)
		{
			if (isFull)
			{
				ShowStar();
			}
			else
			{
				StartCoroutine(HideStar());
			}
		}

		public void UpdateSpeed(float percentage)
		{
			if (!img.enabled)
			{
				return;
			}
			
			float distance = (percentage - _percentagePlacement);
			if (distance < _startBoost)
			{
				// Speed rises linearly as progress nears the star. Example with placement 0.5:
				// progress 0.45 gives distance 0.05 and speed 1 + 8 × 0.5 = 5, and progress 0.5
				// gives 9. Progress past the star gives a negative distance and an even higher
				// speed.
				anim.SetFloat("MotionSpeed", _baseSpeed + _speedBoost*((_startBoost-distance)/_startBoost));
				isAgitated = true;
			}
			else
			{
				anim.SetFloat("MotionSpeed", _baseSpeed);
				isAgitated = false;
			}
		}

		public void PlaySound()
		{
			// The ding plays only while the star is agitated and the level UI's score is active.
			if (isAgitated && Manager.LevelManager.levelUI.scoreActive)
			{
				Manager.Audio.PlayStarDing();
			}
		}

		public void SetPosition(float min, float max, float percentage)
		{
			rect.anchoredPosition = new Vector2(Mathf.Lerp(min, max, percentage), rect.anchoredPosition.y);
			_percentagePlacement = percentage;
			Reset();

			isAgitated = false;
		}

		public void Reset()
		{
			isAgitated = false;
			anim.SetFloat("MotionSpeed", _baseSpeed);
		}

		void ShowStar()
		{
			// A star already showing keeps its current animation instead of restarting at a new
			// random point.
			if (img.enabled) return;
			
			img.enabled = true;
			anim.enabled = true;
			// The random normalized start time puts several stars at different points of the loop.
			anim.Play("StarMotion", -1, UnityEngine.Random.Range(0.0f,1.0f));
		}

		IEnumerator HideStar()
		{
			if (!img.enabled) yield break;

			anim.SetFloat("MotionSpeed", _baseSpeed);
			anim.Play("StarAnimation", -1, 0f);
			
			// The image stays enabled during this wait in scaled time, so the hide animation can
			// play before the star disappears.
			yield return new WaitForSeconds(2);

			img.enabled = false;
			anim.enabled = false;
		}
	}
}
