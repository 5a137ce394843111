/*
 * Shows or hides the group editing buttons for the group selected in LevelCreatorManager.
 * Conveyors hide all eight buttons. Other groups get add, remove, open and close buttons according
 * to their anchor count, and path end buttons appear only on open paths. GroupCreator calls
 * UpdateGroupButtons after anchor and closed-state changes.
 */
using Assets.Scripts.Enums;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LevelCreator
{

	public class GroupEditorUI : MonoBehaviour
	{
		public GameObject
			btnAddAnchor, btnRemoveAnchor, btnOpenGroup, btnCloseGroup, 
			btnCloseAll, btnOpenAll, btnCloseLeft, btnCloseRight;

		private GroupCreator SelectedGroup
		{
			get { return LevelCreatorManager.Instance.SelectedGroup; }
		}

		public void UpdateGroupButtons()
		{
			if (SelectedGroup.isConveyor)
			{
				btnRemoveAnchor.SetActive(false);
				btnAddAnchor.SetActive(false);
				btnOpenGroup.SetActive(false);				
				btnCloseGroup.SetActive(false);
				btnCloseAll.SetActive(false);
				btnOpenAll.SetActive(false);
				btnCloseLeft.SetActive(false);
				btnCloseRight.SetActive(false);
			}
			else if(SelectedGroup.AnchorCount > 2)
			{
				// With three or more anchors, one can be removed and the loop opened or closed. At
				// two, RemoveAnchor refuses to remove, so only adding is offered.
				btnAddAnchor.SetActive(true);
				btnRemoveAnchor.SetActive(true);
				btnOpenGroup.SetActive(SelectedGroup.IsClosed);				
				btnCloseGroup.SetActive(!SelectedGroup.IsClosed);
			}
			else
			{
				btnAddAnchor.SetActive(true);
				btnRemoveAnchor.SetActive(false);
				btnOpenGroup.SetActive(false);				
				btnCloseGroup.SetActive(false);
			}
			if(SelectedGroup.BaseGroup.groupType == GroupType.Path && !SelectedGroup.IsClosed)
			{
				// Each button is hidden when the path is already in the state it would set; all
				// four are hidden on a closed loop and on any other kind of group.
				btnCloseAll.SetActive(!(SelectedGroup.PathClosedLeft && SelectedGroup.PathClosedRight));
				btnOpenAll.SetActive(!(!SelectedGroup.PathClosedLeft && !SelectedGroup.PathClosedRight));
				// With the left end closed and the right end open, only btnCloseLeft is hidden;
				// CloseAll, OpenAll and CloseRight stay visible.
				btnCloseLeft.SetActive(!(SelectedGroup.PathClosedLeft && !SelectedGroup.PathClosedRight));
				btnCloseRight.SetActive(!(!SelectedGroup.PathClosedLeft && SelectedGroup.PathClosedRight));
			}
			else
			{
				btnCloseAll.SetActive(false);
				btnOpenAll.SetActive(false);
				btnCloseLeft.SetActive(false);
				btnCloseRight.SetActive(false);
			}
		}
	}
}
