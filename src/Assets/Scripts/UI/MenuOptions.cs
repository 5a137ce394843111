using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Managers;

namespace Assets.Scripts.UI {
	/// <summary>
	/// Options screen with a single back button; the click handler is assigned per button and
	/// compares against the serialized back button.
	/// </summary>
	public class MenuOptions : MonoBehaviour {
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
				// Returns to the title, which hides every panel first, so Options is closed too.
				_parent.ShowTitle();
				Manager.Audio.PlayMenuClick();
			}
		}
	}
}
