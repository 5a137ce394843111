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
			// Each button offers the other type, so only the opposite choice is visible.
			btnSmoothSaw.SetActive (IsTriggered);
			btnTriggeredSaw.SetActive (!IsTriggered);
		}

		public void SwapObject(){
			var selectedObject = LevelCreatorManager.Instance.SelectedObject.GetComponent<Saw> ();

			var newObject = LevelCreatorManager.Instance.GenerateAreaObject (IsTriggered ? prefabTriggeredSaw : prefabSmoothSaw, selectedObject.transform.position);
			var newSaw = newObject.GetComponent<Saw> ();
			// Position and rotation are copied after parenting because SetParent with false keeps
			// local values.
			newSaw.transform.SetParent (selectedObject.transform.parent, false);
			newSaw.transform.position = selectedObject.transform.position;
			newSaw.transform.rotation = selectedObject.transform.rotation;
			// Speed, direction and track settings are copied so swapping the type keeps the saw's
			// motion.
			newSaw.RotationsPerSecond = selectedObject.RotationsPerSecond;
			newSaw.RotateClockwise = selectedObject.RotateClockwise;
			newSaw.movingInDirection = selectedObject.movingInDirection;
			newSaw.trackToFollow = selectedObject.trackToFollow;
			newSaw.trackStartIndex = selectedObject.trackStartIndex;

			LevelCreatorManager.Instance.RemoveObject (LevelCreatorManager.Instance.SelectedBase);
			Destroy (selectedObject.gameObject);

			LevelCreatorManager.Instance.AddGameObject (newSaw.gameObject);
			LevelCreatorManager.Instance.SelectedObject = newSaw.gameObject;
		}

	}
}
