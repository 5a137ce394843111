using Assets.Scripts.Enums;
using Assets.Scripts.Managers;
using LevelCreator;

namespace Assets.Scripts.Components
{
	/// <summary>
	/// Base of every level object that the game's undo steps back: it registers with the undo
	/// manager while it exists, and its snapshots are the editor's undo records.
	/// </summary>
	public class BaseObject : CreatorUndoObject
	{
		private bool _disabled;

		public bool Disabled
		{
			get { return _disabled; }
		}

		public override void Awake()
		{
			objectToTrack = this;
			base.Awake();
			Manager.UndoManager.Register(this);
		}

		public virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
			if (Manager.IsReady && Manager.UndoManager)
			{
				Manager.UndoManager.Remove(this);
			}
			if (CreatorUndoManager.Instance)
			{
				CreatorUndoManager.Instance.Remove(this);
			}
		}

		/// <summary>
		/// Puts the object at its depth for the object kind.
		/// </summary>
		public void SetZIndex(ObjectName objectName)
		{
			UnityEngine.Vector3 position = transform.position;
			position.z = ZIndexManager.GetZIndex(objectName);
			transform.position = position;
		}

		/// <summary>
		/// The object's death or removal effect; none by default.
		/// </summary>
		public virtual void DeathAnim()
		{
		}

		/// <summary>
		/// An object that did not exist at the step being undone goes; outside the editor it is
		/// disabled first, so it leaves the level's lists too.
		/// </summary>
		public override void DestroyObject()
		{
			if (CreatorUndoManager.Instance)
			{
				base.DestroyObject();
				return;
			}
			Disable();
			Destroy(gameObject);
		}

		public override void ReEnable()
		{
			base.ReEnable();
			_disabled = false;
		}

		public override void Disable()
		{
			base.Disable();
			_disabled = true;
		}
	}
}
