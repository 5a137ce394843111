using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace LevelCreator
{
	/// <summary>
	/// The HUD over a creator level: while its author tests it, the stars won and, after a
	/// three-star pass, saving or publishing it; after a failed test, trying again or going back
	/// to the editor.
	/// </summary>
	public class LevelCreatorUI : MonoBehaviour
	{
		public static LevelCreatorUI Instance;

		public Transform[] stars;
		public GameObject testPanel;
		public GameObject successPanel;
		public GameObject failurePanel;
		public InputField levelNameInput;

		private bool _testUIActive;

		public bool TestUIActive
		{
			get { return _testUIActive; }
		}

		private void Awake()
		{
			Instance = this;
		}

		public void ShowTestUI(bool isCreatorTest)
		{
			_testUIActive = isCreatorTest;
			testPanel.SetActive(isCreatorTest);
			successPanel.SetActive(false);
			failurePanel.SetActive(false);
		}

		public void ShowSuccess()
		{
			LevelCreationData level = Manager.AWSManager.CurrentLevelObject_Private;
			levelNameInput.text = level != null ? level.levelName : string.Empty;
			successPanel.SetActive(true);
		}

		public void ShowFailure()
		{
			failurePanel.SetActive(true);
		}

		/// <summary>
		/// Saves the tested level to the cloud under the name typed, published or not, with its
		/// thumbnail, and goes back to the creator menu.
		/// </summary>
		public void OnSaveClick(bool publish)
		{
			LevelCreationData level = Manager.AWSManager.CurrentLevelObject_Private;
			if (level == null || string.IsNullOrEmpty(levelNameInput.text))
			{
				return;
			}
			level.levelName = levelNameInput.text;
			level.isPublished = level.isPublished || publish;
			Manager.AWSManager.CreateOrUpdateAll(level);
			level.synced = true;
			byte[] thumb = TakeThumb();
			Manager.AWSManager.UpdateThumb(level.levelId, thumb);
			LevelSerializer.SaveLocalThumb(level.levelId, thumb);
			Manager.LevelManager.LoadLevelByName("LevelCreatorMenu");
		}

		public void OnRetryClick()
		{
			failurePanel.SetActive(false);
			Manager.LevelManager.OnRetryClick();
		}

		public void OnEditClick()
		{
			Manager.LevelManager.LoadLevelByName("LevelCreator");
		}

		/// <summary>
		/// The screen, scaled to a level card's thumbnail.
		/// </summary>
		private static byte[] TakeThumb()
		{
			var screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			screen.Apply();
			TextureScale.Bilinear(screen, 170, 300);
			return screen.EncodeToPNG();
		}
	}
}
