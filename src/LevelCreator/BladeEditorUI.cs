/*
 * Editor panel for the selected blade `Spike`. `Init` reads the blade type from the object's name
 * and stores the start rotation. The buttons swap the object for another of the four prefabs,
 * keeping position, rotation, speed and direction. The sliders edit speed and per-fire rotation
 * while a coroutine previews the motion. Every preview ends by restoring `_startRotation`.
 * Starting a new preview stops the running one.
 */
using System.Collections;
using Assets.Scripts.Items.Obstacles;
using UnityEngine;
using UnityEngine.UI;

namespace LevelCreator
{
	public class BladeEditorUI : MonoBehaviour
	{
		private bool Is2Blade
		{
			get
			{
				return _is2Blade;
			}
			set
			{
				if (_is2Blade != value)
				{
					_is2Blade = value;
				}
			}
		}

		private bool _is2Blade = true;

		private bool IsTriggered
		{
			get
			{
				return _isTriggered;
			}
			set
			{
				if (_isTriggered != value)
				{
					_isTriggered = value;
				}
			}
		}

		private bool _isTriggered;

		private Spike SelectedSpike
		{
			get
			{
				return _selectedSpike;
			}
			set
			{
				_selectedSpike = value;
			}
		}

		private Spike _selectedSpike;

		public Slider speedSlider;
		public Slider rotationAmountSlider;

		public GameObject prefab2Blade;
		public GameObject prefab2BladeTriggered;
		public GameObject prefab4Blade;
		public GameObject prefab4BladeTriggered;

		public GameObject btn2Blade;
		public GameObject btn2BladeTriggered;
		public GameObject btn4Blade;
		public GameObject btn4BladeTriggered;

		public GameObject btnRotateSpeed;
		public GameObject btnRotateAmount;

		private float minSpeed = 0.1f;
		private float maxSpeed = 2f;

		private bool _isShowingAmount;
		private bool _interuptAmount;
		private Quaternion _startRotation;

		public void ChangeBlade(bool is2Blade, bool isTriggered)
		{
			// `refresh` is computed before the fields change, so the object is swapped only when
			// the type really differs.
			var refresh = (is2Blade != _is2Blade) || (isTriggered != _isTriggered);
			Is2Blade = is2Blade;
			IsTriggered = isTriggered;
			if (refresh)
			{
				SwapObject();
			}
			// Triggered blades allow at most 0.5 rotation per fire.
			if (isTriggered && SelectedSpike.rotationPerFire > 0.5f)
			{
				SelectedSpike.rotationPerFire = 0.5f;
			}
			UpdateButtons();
		}

		public void Init()
		{
			// Before switching, any preview on the old spike is stopped and its pose restored.
			if (SelectedSpike)
			{
				StopAllCoroutines();
				_isShowingAmount = false;
				SelectedSpike.rotationParent.localRotation = _startRotation;
			}

			SelectedSpike = LevelCreatorManager.Instance.SelectedObject.GetComponent<Spike>();
			// Any name containing "2" counts as two-bladed. Any name containing "Triggered" counts
			// as triggered.
			Is2Blade = LevelCreatorManager.Instance.SelectedObject.name.Contains("2");
			IsTriggered = LevelCreatorManager.Instance.SelectedObject.name.Contains("Triggered");
			UpdateButtons();
			if (SelectedSpike.rotationPerFire > 0.5f)
			{
				SelectedSpike.rotationPerFire = 0.5f;
			}
			_startRotation = SelectedSpike.rotationParent.localRotation;
		}

		public void UpdateButtons()
		{
			// Only the button for the current type is hidden. For example, a 2-blade untriggered
			// spike hides `btn2Blade` and shows the other three.
			btn2Blade.SetActive(!Is2Blade || IsTriggered);
			btn2BladeTriggered.SetActive(!Is2Blade || !IsTriggered);
			btn4Blade.SetActive(Is2Blade || IsTriggered);
			btn4BladeTriggered.SetActive(Is2Blade || !IsTriggered);
			btnRotateAmount.SetActive(IsTriggered);
		}

		public void ShowSpeedSlider()
		{
			LevelCreatorManager.Instance.ShowSubPanel("subPanelSpeed", true);
			// Speed is limited to 0.1–2 rotations per second. The preview runs as long as the
			// slider is active in the hierarchy.
			speedSlider.minValue = minSpeed;
			speedSlider.maxValue = maxSpeed;
			speedSlider.value = SelectedSpike.RotationsPerSecond;
			StopAllCoroutines();
			_isShowingAmount = false;
			StartCoroutine(ShowRotationSpeed());
		}

		public void ShowRotationAmountSlider()
		{
			LevelCreatorManager.Instance.ShowSubPanel("subPanelRotateAmount", true);
			rotationAmountSlider.value = SelectedSpike.rotationPerFire;
			StopAllCoroutines();
			StartCoroutine(ShowRotationAmount());
		}

		public void SetSpeed()
		{
			SelectedSpike.RotationsPerSecond = speedSlider.value;
		}

		public void SetRotationAmount()
		{
			// During the amount preview, this flags an interrupt and snaps back to the start pose.
			// The preview then waits 0.6 s and restarts with the new value.
			if (_isShowingAmount)
			{
				_interuptAmount = true;
				SelectedSpike.rotationParent.localRotation = _startRotation;
			}
			SelectedSpike.rotationPerFire = rotationAmountSlider.value;
		}

		public void ChangeDirection()
		{
			SelectedSpike.RotateClockwise = !SelectedSpike.RotateClockwise;
			StopAllCoroutines();
			_isShowingAmount = false;
			StartCoroutine(ShowRotationDirection());
		}

		public void SwapObject()
		{
			GameObject newGO;
			if (Is2Blade)
			{
				newGO = LevelCreatorManager.Instance.GenerateAreaObject(IsTriggered ? prefab2BladeTriggered : prefab2Blade, SelectedSpike.transform.position);
			}
			else
			{
				newGO = LevelCreatorManager.Instance.GenerateAreaObject(IsTriggered ? prefab4BladeTriggered : prefab4Blade, SelectedSpike.transform.position);
			}
			// Only parent, position, rotation, speed and direction are carried over. The old
			// object is unregistered and destroyed, and the new one is registered and selected.
			var newSpike = newGO.GetComponent<Spike>();
			newSpike.transform.SetParent(SelectedSpike.transform.parent, false);
			newSpike.transform.position = SelectedSpike.transform.position;
			newSpike.transform.rotation = SelectedSpike.transform.rotation;
			newSpike.RotationsPerSecond = SelectedSpike.RotationsPerSecond;
			newSpike.RotateClockwise = SelectedSpike.RotateClockwise;
			LevelCreatorManager.Instance.RemoveObject(LevelCreatorManager.Instance.SelectedBase);
			Destroy(SelectedSpike.gameObject);
			LevelCreatorManager.Instance.AddGameObject(newSpike.gameObject);
			LevelCreatorManager.Instance.SelectedObject = newSpike.gameObject;
			SelectedSpike = newSpike;
		}

		private IEnumerator ShowRotationDirection()
		{
			var s = SelectedSpike;
			// The spin lasts one full turn of unscaled time. At 0.5 rotations per second, that is
			// 2 s.
			float amt = 1f/s.RotationsPerSecond;
			while (s && amt > 0)
			{
				amt -= Time.unscaledDeltaTime;
				// `TotalRotation` is refilled every frame, so the spin never runs out before the
				// time does.
				s.TotalRotation = 360f;
				s.UpdateRotation();
				yield return null;
			}
			if (s)
			{
				s.rotationParent.localRotation = _startRotation;
			}
		}

		private IEnumerator ShowRotationSpeed()
		{
			var s = SelectedSpike;		
			while (s && speedSlider.gameObject.activeInHierarchy)
			{
				s.TotalRotation = 360f;
				s.UpdateRotation();
				yield return null;
			}
			if (s)
			{
				s.rotationParent.localRotation = _startRotation;
			}
		}

		/// <summary>
		/// Repeats one fire's rotation from the start pose with 0.6 s pauses between turns, until
		/// the amount slider is hidden or the spike is destroyed.
		/// </summary>
		private IEnumerator ShowRotationAmount()
		{
			_isShowingAmount = true;
			var s = SelectedSpike;		
			s.TotalRotation = 0;
			while (s && rotationAmountSlider.gameObject.activeInHierarchy)
			{
				if (_interuptAmount)
				{
					s.rotationParent.localRotation = _startRotation;
					_interuptAmount = false;
					yield return new WaitForSeconds(0.6f);
				}
				else
				{
					s.AddRotationAmount();
					// `UpdateRotation` runs each frame until the amount added by
					// `AddRotationAmount` is used up.
					while (s.TotalRotation > 0)
					{
						s.UpdateRotation();
						yield return null;
					}
					yield return new WaitForSeconds(0.6f);
				}
			}
			if (s)
			{
				s.rotationParent.localRotation = _startRotation;
			}
			_isShowingAmount = false;
		}
	}
}
