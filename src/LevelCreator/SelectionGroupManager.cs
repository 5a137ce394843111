/*
 * Keeps one highlighted button in a group of PropertyPanels, for either colours or backgrounds. It
 * gives each panel a reference back to the group in Start. Button i is highlighted when i equals
 * the chosen colour or area type as an integer, so buttons must follow the enums' order.
 */
using UnityEngine;
using Assets.Scripts.Items;
using Assets.Scripts.UI;
using Assets.Scripts.Components;

namespace LevelCreator{
	public class SelectionGroupManager : MonoBehaviour {
		public bool isColor;
		public bool isBackground;

		public PropertyPanel[] properties;
		// Use this for initialization
		void Start () {
			foreach (var property in properties) {
				property.sgm = this;
			}
		}
	
		public void UpdateSelection(){
			// The colour group refreshes only while a base is selected; the background group needs
			// no selection.
			if (isColor && LevelCreatorManager.Instance.SelectedBase != null) {
				UpdateSelectionColor ();
			} else if (isBackground) {
				UpdateSelectionBackground ();
			}
		}

		private void UpdateSelectionColor(){
			var deathSpray = LevelCreatorManager.Instance.SelectedObject.GetComponent<DeathSprayCans>();
			if (deathSpray != null) {
				var index = 0;
				// Uses the colour of the spray can chosen in the colour panel. Any number other
				// than 1–3 leaves index 0.
				switch (PropertyPanel.sprayCanInQuestion) {
				case 1:
					index = (int)deathSpray.sprayColor1;
					break;
				case 2:
					index = (int)deathSpray.sprayColor2;
					break;
				case 3:
					index = (int)deathSpray.sprayColor3;
					break;
				}
				for (int i = 0; i < properties.Length; i++) {
					properties[i].Selected = i == index; 
				}
				return;
			}
			// A seesaw shows the colour of its attached blob.
			var seesaw = LevelCreatorManager.Instance.SelectedObject.GetComponent<Seesaw>();
			if (seesaw != null) {
				for (int i = 0; i < properties.Length; i++) {
					properties[i].Selected = (int)seesaw.blob.CurrentColor == i; 
				}
				return;
			}
			for (int i = 0; i < properties.Length; i++) {
				properties[i].Selected = (int)LevelCreatorManager.Instance.SelectedBase.GetComponent<Colorable> ().CurrentColor == i; 
			}
		}

		private void UpdateSelectionBackground(){
			var areaGroup = FindObjectOfType<AreaController> ();
			for (int i = 0; i < properties.Length; i++) {
				properties [i].Selected = (int)areaGroup.areaType == i;
				if ((int)areaGroup.areaType == i) {
					// The matching button's icon is also copied to the manager's
					// deleteBackgroundBackground image.
					LevelCreatorManager.Instance.deleteBackgroundBackground.sprite = properties [i].icon.sprite;
				}
			}
		}
	}
}
