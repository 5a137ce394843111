using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace LevelCreator
{
	/// <summary>
	/// Shares a level on Facebook, once its published copy can be reached.
	/// </summary>
	public class SharePanel : MonoBehaviour
	{
		public Text txtLevelName;
		public GameObject btnShare;

		private string _levelName;

		public void Init(string levelId, string levelName)
		{
			_levelName = levelName;
			gameObject.SetActive(true);
			txtLevelName.text = levelName;
			btnShare.SetActive(false);
			Manager.AWSManager.CheckLevelSharable(levelId, sharable => btnShare.SetActive(sharable));
		}

		public void OnShareClick()
		{
			Manager.AWSManager.LoginToShare(_levelName, "A level made in the level creator", "Can you beat it?");
			gameObject.SetActive(false);
		}

		public void OnCloseClick()
		{
			gameObject.SetActive(false);
		}
	}
}
