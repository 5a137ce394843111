/*
 * Swaps the selected saw between smooth and triggered prefabs. Init reads the current type without
 * rebuilding anything. The IsTriggered setter swaps the object and then refreshes the buttons.
 */
using UnityEngine;
using Assets.Scripts.Items.Obstacles;

namespace LevelCreator{
	public class SawEditorUI : MonoBehaviour {
		public GameObject prefabSmoothSaw;
		public GameObject prefabTriggeredSaw;

		public GameObject btnSmoothSaw;
		public GameObject btnTriggeredSaw;

		private bool _isTriggered;
		public bool IsTriggered{
			get{ return _isTriggered; }
			// Only real changes trigger a rebuild.
			set{ if (_isTriggered != value) {
					_isTriggered = value;
					SwapObject ();
					UpdateButtons ();
				}
			}
		}

		public void Init(){
			// The saw type is read from the object name, so prefab names must contain "Triggered"
			// for triggered saws. Selecting a saw swaps nothing.
			_isTriggered = LevelCreatorManager.Instance.SelectedObject.name.Contains ("Triggered");
			UpdateButtons ();

		}

		public void UpdateButtons(){
			// Only the button for the other saw type shows.
			btnSmoothSaw.SetActive (IsTriggered);
			btnTriggeredSaw.SetActive (!IsTriggered);
		}

		public void SwapObject(){
			// Reads the old saw's settings before it is destroyed.
			var selectedSaw = LevelCreatorManager.Instance.SelectedObject.GetComponent<Saw> ();

			var newObject = LevelCreatorManager.Instance.GenerateAreaObject (IsTriggered ? prefabTriggeredSaw : prefabSmoothSaw, selectedSaw.transform.position);
			var newSaw = newObject.GetComponent<Saw> ();
			// With worldPositionStays false the local values are kept, so world position and
			// rotation are copied again afterwards.
			newSaw.transform.SetParent (selectedSaw.transform.parent, false);
			newSaw.transform.position = selectedSaw.transform.position;
			newSaw.transform.rotation = selectedSaw.transform.rotation;
			// Carries over speed, direction and track settings, so only the trigger behaviour
			// changes.
			newSaw.RotationsPerSecond = selectedSaw.RotationsPerSecond;
			newSaw.RotateClockwise = selectedSaw.RotateClockwise;
			newSaw.movingInDirection = selectedSaw.movingInDirection;
			newSaw.trackToFollow = selectedSaw.trackToFollow;
			newSaw.trackStartIndex = selectedSaw.trackStartIndex;

			// Removes the old object from the manager's records before destroying it, then
			// registers the new saw and selects it.
			LevelCreatorManager.Instance.RemoveObject (LevelCreatorManager.Instance.SelectedBase);
			Destroy (selectedSaw.gameObject);

			LevelCreatorManager.Instance.AddGameObject (newSaw.gameObject);
			LevelCreatorManager.Instance.SelectedObject = newSaw.gameObject;
		}

	}
}
