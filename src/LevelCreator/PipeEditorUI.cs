/*
 * Edits a selected pipe's pressure, which is the start speed of its emission, through a slider
 * limited to 3.5–13.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Items;

namespace LevelCreator{
	public class PipeEditorUI : MonoBehaviour {
		public Slider pressureSlider;

		private float minPressure = 3.5f;
		private float maxPressure = 13.0f;

		private Pipe SelectedPipe{
			get {
				// Looked up fresh on each use, so it always refers to the object selected at that
				// moment.
				return LevelCreatorManager.Instance.SelectedObject.GetComponent<Pipe> ();
			}
		}

		public void ShowPressureSlider(){
			pressureSlider.value = SelectedPipe.emission.startSpeed;
			LevelCreatorManager.Instance.ShowSubPanel ("subPanelPressure", true);
			pressureSlider.minValue = minPressure;
			pressureSlider.maxValue = maxPressure;
		}

		public void SetPressure(){
			SelectedPipe.emission.startSpeed = pressureSlider.value;
		}
	}
}
