using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LevelCreator
{
	/// <summary>
	/// A short message over the editor, shown for a few seconds.
	/// </summary>
	public class InfoLabel : MonoBehaviour
	{
		public Text label;
		public float seconds = 2f;

		public void ShowMessage(string text)
		{
			gameObject.SetActive(true);
			label.text = text;
			StopAllCoroutines();
			StartCoroutine(HideLater());
		}

		private IEnumerator HideLater()
		{
			float shown = 0f;
			while (shown < seconds)
			{
				shown += Time.unscaledDeltaTime;
				yield return null;
			}
			gameObject.SetActive(false);
		}
	}
}
