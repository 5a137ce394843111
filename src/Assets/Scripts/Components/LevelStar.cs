using Assets.Scripts.Blobs;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Components
{
	/// <summary>
	/// A star in the level, on the "Stars" layer: a blob flying through it, or a walkthrough's
	/// aim across it, collects it once; in the level editor it stays. Undo puts it back.
	/// </summary>
	public class LevelStar : BaseObject
	{
		private bool _collected;

		private void OnTriggerEnter2D(Collider2D other)
		{
			if (other.GetComponentInParent<BaseBlob>() && !LevelCreator.LevelCreatorManager.Instance)
			{
				Collect();
			}
		}

		public void Collect()
		{
			if (_collected)
			{
				return;
			}
			_collected = true;
			Manager.LevelManager.CollectedStars++;
			Manager.Audio.PlayStarDing();
			Disable();
		}

		public override void AddRecordData()
		{
			base.AddRecordData();
			CurrentBuilder.starTriggerEnabled = !_collected;
		}

		public override void RestoreRecordData()
		{
			base.RestoreRecordData();
			if (CurrentBuilder.starTriggerEnabled && _collected)
			{
				_collected = false;
				Manager.LevelManager.CollectedStars--;
			}
		}
	}
}
