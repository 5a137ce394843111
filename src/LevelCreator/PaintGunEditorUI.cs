/*
 * Replaces the selected paint gun with a one-, two- or three-hopper version when the hopper count
 * changes. The HopperCount setter is the entry point: a changed value rebuilds the object through
 * SwapObject and then refreshes the buttons. SwapObject keeps the old object's parent, world
 * position and rotation, takes the old object out of LevelCreatorManager's records, destroys it,
 * then registers the new object and selects it.
 */
using UnityEngine;

namespace LevelCreator{
	public class PaintGunEditorUI : MonoBehaviour {

		public GameObject prefabOneHopper;
		public GameObject prefabTwoHopper;
		public GameObject prefabThreeHopper;

		public GameObject btnOneHopper;
		public GameObject btnTwoHopper;
		public GameObject btnThreeHopper;

		private int _hopperCount = 1;
		public int HopperCount{
			get{ return _hopperCount; }
			set{ if (_hopperCount != value) {
					_hopperCount = value;
					// Runs only when the value really changes, so setting the current count does
					// not rebuild the object.
					SwapObject ();
					UpdateButtons ();
				}
			}
		}

		public void UpdateButtons(){
			// Hides the button for the current count and shows the others, so only a different
			// size can be chosen.
			btnOneHopper.SetActive (_hopperCount != 1);
			btnTwoHopper.SetActive (_hopperCount != 2);
			btnThreeHopper.SetActive (_hopperCount != 3);
		}

		public void SwapObject(){
			var selectedObject = LevelCreatorManager.Instance.SelectedObject;

			// Any count other than 1 or 2 uses the three-hopper prefab.
			var prefab = _hopperCount == 1 ? prefabOneHopper : _hopperCount == 2 ? prefabTwoHopper : prefabThreeHopper;
			var newObject = LevelCreatorManager.Instance.GenerateAreaObject (prefab, selectedObject.transform.position);
			// With worldPositionStays false the local values are kept, so world position and
			// rotation are copied again afterwards.
			newObject.transform.SetParent (selectedObject.transform.parent, false);
			newObject.transform.position = selectedObject.transform.position;
			newObject.transform.rotation = selectedObject.transform.rotation;

			LevelCreatorManager.Instance.RemoveObject (LevelCreatorManager.Instance.SelectedBase);
			Destroy (selectedObject);

			LevelCreatorManager.Instance.AddGameObject (newObject);
			LevelCreatorManager.Instance.SelectedObject = newObject;

		}

	}
}
