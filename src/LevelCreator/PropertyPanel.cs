/*
 * Serves as the property and option buttons of the level editor's side panels. Each handler calls
 * BaseClick first, which serializes the level before the change is applied. Most handlers then act
 * on LevelCreatorManager's current selection or pass the request to the blade, saw, paint gun or
 * group editors. Buttons can be locked until a given level is reached, and a SelectionGroupManager
 * refreshes which of its buttons shows as selected.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI;
using Assets.Scripts.Items;
using Assets.Scripts.Items.Obstacles;
using Assets.Scripts.Enums;
using Assets.Scripts.Components;
using Assets.Scripts.Managers;

namespace LevelCreator{
	public class PropertyPanel : Button {

		/// <summary>
		/// Static, so the colour handlers and SelectionGroupManager share it. It holds the 1-based
		/// number of the spray can being recoloured.
		/// </summary>
		public static int sprayCanInQuestion;
		public string[] showFor;
		public int unlocksAtLevel;
		/// <summary>
		/// Set by the owning SelectionGroupManager in its Start.
		/// </summary>
		public SelectionGroupManager sgm;
		public GameObject lockImage;
		public GameObject selectedImage;
		public Image icon;

		private bool _locked;
		public bool Locked{
			get{ return _locked; }
			set{ _locked = value;
				 // Shows the lock image and greys out the icon while locked.
				 lockImage.SetActive (value);
				icon.color = value ? Color.gray : Color.white;
			}
		}

		public bool Selected{
			get { return selectedImage.activeSelf; }
			set { selectedImage.SetActive (value); }
		}

		protected override void Start(){
			base.Start ();
			CheckLock ();
		}

		private void CheckLock(){
			// Changes the lock only in play mode and only for buttons with a level requirement.
			// With the highest unlocked level at 4 and unlocksAtLevel at 5, the button stays
			// locked.
			if (Application.isPlaying && unlocksAtLevel > 0) {
				// The UnlockedAll preference, test mode or running in the editor unlock every
				// button.
				if ((PlayerPrefs.GetInt ("UnlockedAll", 0) == 1) || Manager.LevelManager.UnlockedTestMode || Application.isEditor) {
					Locked = false;
				} else {
					Locked = Manager.Data.Player.Progress.GetHighestUnlockedLevel () < unlocksAtLevel;
				}
			}
		}

		protected override void OnEnable(){
			base.OnEnable ();
			// Called on enable as well as in Start, so the selection and lock are fresh each time
			// the panel opens.
			if (sgm) {
				sgm.UpdateSelection ();
			}
			CheckLock ();
		}

		public void DeleteObject(){
			BaseClick ();
			ProcessPick ();
			LevelCreatorManager.Instance.RemoveGameObject (LevelCreatorManager.Instance.SelectedObject);
			LevelCreatorManager.Instance.ClearSelection ();
		}

		public void RotateObject(){
			BaseClick ();
			ProcessPick ();
			LevelCreatorManager.Instance.ShowSubPanelRotate ();
		}

		public void InvertObject(){
			BaseClick ();
			ProcessPick ();
			// Spikes change blade direction through the blade editor instead. Other objects turn
			// 180° about Y and toggle Inverted, which RotationSlider reads.
			if (!LevelCreatorManager.Instance.SelectedBase.GetComponent<Spike> ()) {
				LevelCreatorManager.Instance.SelectedObject.transform.localEulerAngles += new Vector3 (0, 180, 0);
				LevelCreatorManager.Instance.SelectedBase.Inverted = !LevelCreatorManager.Instance.SelectedBase.Inverted; 
			} else {
				LevelCreatorManager.Instance.bladeUI.ChangeDirection ();
			}
		}

		public void ChangeSpinSpeed(){
			BaseClick ();
			LevelCreatorManager.Instance.bladeUI.ShowSpeedSlider ();
		}

		public void ChangeRotationAmount(){
			BaseClick ();
			LevelCreatorManager.Instance.bladeUI.ShowRotationAmountSlider ();
		}

		public void SwitchTo4BladeSmooth(){
			BaseClick ();
			LevelCreatorManager.Instance.bladeUI.ChangeBlade (false, false);
		}

		public void SwitchTo4BladeTriggered(){
			BaseClick ();
			LevelCreatorManager.Instance.bladeUI.ChangeBlade (false, true);
		}

		public void SwitchTo2BladeSmooth(){
			BaseClick ();
			LevelCreatorManager.Instance.bladeUI.ChangeBlade (true, false);
		}

		public void SwitchTo2BladeTriggered(){
			BaseClick ();
			LevelCreatorManager.Instance.bladeUI.ChangeBlade (true, true);
		}

		public void SwitchToSmoothSaw(){
			BaseClick ();
			LevelCreatorManager.Instance.sawUI.IsTriggered = false;
		}

		public void SwitchToTriggeredSaw(){
			BaseClick ();
			LevelCreatorManager.Instance.sawUI.IsTriggered = true;
		}

		public void ChangeSprayColor(int i){
			BaseClick ();
			sprayCanInQuestion = i;
			LevelCreatorManager.Instance.ShowSubPanelColor ();
		}

		public void ChangeHopperSize(int size){
			BaseClick ();
			LevelCreatorManager.Instance.paintGunUI.HopperCount = size;
		}

		public void AddAnchor(){
			BaseClick ();
			ProcessPick ();
			LevelCreatorManager.Instance.SelectedGroup.AddAnchor ();
		}

		public void RemoveAnchor(){
			BaseClick ();
			ProcessPick ();
			LevelCreatorManager.Instance.SelectedGroup.RemoveAnchor ();
		}

		public void SetGroupClosed(bool isClosed){
			BaseClick ();
			ProcessPick ();
			LevelCreatorManager.Instance.SelectedGroup.IsClosed = isClosed;
		}

		public void SetAllOpen(){
			BaseClick ();
			LevelCreatorManager.Instance.SelectedGroup.PathClosedLeft = false;
			LevelCreatorManager.Instance.SelectedGroup.PathClosedRight = false;
		}

		public void SetAllClose(){
			BaseClick ();
			LevelCreatorManager.Instance.SelectedGroup.PathClosedLeft = true;
			LevelCreatorManager.Instance.SelectedGroup.PathClosedRight = true;
		}

		public void SetLeftOpen(){
			BaseClick ();
			LevelCreatorManager.Instance.SelectedGroup.PathClosedLeft = false;
			LevelCreatorManager.Instance.SelectedGroup.PathClosedRight = true;
		}

		public void SetRightOpen(){
			BaseClick ();
			LevelCreatorManager.Instance.SelectedGroup.PathClosedLeft = true;
			LevelCreatorManager.Instance.SelectedGroup.PathClosedRight = false;
		}

		public void ChangeObjectColor(int colorIndex){
			BaseClick ();
			if (LevelCreatorManager.Instance.SelectedObject.GetComponent<Seesaw> ()) {
				LevelCreatorManager.Instance.SelectedObject.GetComponent<Seesaw>().UpdateAttachedBlobColor((BlobColor)colorIndex);
			} else if (LevelCreatorManager.Instance.SelectedObject.GetComponent<DeathSprayCans> ()) {
				// The can number is 1-based, so it is shifted to a 0-based index.
				LevelCreatorManager.Instance.SelectedObject.GetComponent<DeathSprayCans>().SetColor(sprayCanInQuestion - 1, (BlobColor)colorIndex);
			} else {
				var goal = LevelCreatorManager.Instance.SelectedObject.GetComponent<Goal> ();
				// Picking the colour a goal already has clears it to White and deselects this
				// button.
				if (goal != null && (int)goal.CurrentColor == colorIndex) {
					colorIndex = (int)BlobColor.White;
					Selected = false;
				}
				LevelCreatorManager.Instance.SelectedObject.GetComponent<Colorable>().SetColor ((BlobColor)colorIndex, 1.0f, false);
			}
			// Refreshes the group's highlighted buttons after any colour change.
			sgm.UpdateSelection ();
		}

		public void ChangeBackground(int backgroundIndex){

			// A locked background shows the locked panel with this button's icon and returns
			// before anything is serialized or changed.
			if (Locked) {
				LevelCreatorManager.Instance.lockedPanel.SetActive (true);
				LevelCreatorManager.Instance.lockItemImage.sprite = icon.sprite;
				return;
			}

			BaseClick ();
			var areaGroup = FindObjectOfType<AreaController> ();
			// The index is cast straight to AreaTypes, so button indices must follow the enum's
			// order.
			areaGroup.areaType = (AreaTypes)backgroundIndex;
			foreach (var area in areaGroup.areas) {
				area.UpdateSprites ();
			}
			areaGroup.UpdateSpecial ();
			if (sgm) {
				sgm.UpdateSelection ();
			}
		}

		private void BaseClick(){
			LevelSerializer.Instance.Serialize (true);
		}

		private void ProcessPick(){
			LevelCreatorManager.Instance.HideSecondary ();
		}

	}
}
