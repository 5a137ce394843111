using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Managers;

namespace Assets.Scripts.UI {
	/// <summary>
	/// Store screen; its back button returns to the title.
	/// </summary>
	public class MenuStore : MonoBehaviour {
		#region Parent

		[Header("Parent")]

		[SerializeField]
		private MenuParent _parent;

		#endregion


		#region Navigation

		[Header("Navigation")]

		[SerializeField]
		private Button _buttonBack;

		#endregion

		private void Start() {
		}

		/// <summary>
		/// Routs function to add script to the flow.
		/// </summary>
		/// <param name="button">pressed button</param>
		public void OnClick(Button button) {
			if (button == _buttonBack) {

                // ShowTitle hides all panels, including the store, before showing the title.
                _parent.ShowTitle();

                Manager.Audio.PlayMenuClick();
			}
		}
	}
}
