/*
 * Maps the selected object's local Z rotation onto a slider and writes slider moves back,
 * reversing the direction for objects that are not inverted.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelCreator{
	public class RotationSlider : MonoBehaviour {
		public Slider slider;

		private Vector3 eulerAngles;

		void OnEnable(){
			if (LevelCreatorManager.Instance.SelectedObject) {
				eulerAngles = LevelCreatorManager.Instance.SelectedObject.transform.localRotation.eulerAngles;
				if (LevelCreatorManager.Instance.SelectedBase.Inverted) {
					slider.value = eulerAngles.z;
				} else {
					if (eulerAngles.z == 0) {
						// Treats 0° as 360°, so an upright object reads 0 on the slider instead of
						// 360. At z = 90 the slider shows 270.
						eulerAngles.z = 360;
					}
					slider.value = (360 - eulerAngles.z);
				}
			}
		}

		public void ProcessInput(){
			if (LevelCreatorManager.Instance.SelectedBase.Inverted) {
				eulerAngles.z = slider.value;
			} else {
				// Only Z is replaced; X and Y come from the angles cached in OnEnable, which must
				// run first. A slider value of 270 gives z = 90.
				eulerAngles.z = 360 - slider.value;
			}
			LevelCreatorManager.Instance.SelectedObject.transform.localRotation = Quaternion.Euler (eulerAngles);
		}
	}
}
