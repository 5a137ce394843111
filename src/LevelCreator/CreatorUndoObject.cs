/*
 * Undo snapshots for one level-creator object. `RecordObject(index)` saves a new `UndoData` tagged
 * with the step index: transform, active flag, and every public field of `objectToTrack` marked
 * `[SaveLC]`. `RestoreObject(index)` finds the first snapshot with that index and applies it. It
 * then removes that snapshot, so each one is used once. If no snapshot exists for the index, the
 * object is destroyed. Subclasses extend the virtual record and restore methods through
 * `CurrentBuilder`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Misc;
using UnityEngine;

namespace LevelCreator
{
	public class CreatorUndoObject : MonoBehaviour
	{
		List<UndoData> _history = new List<UndoData>();

		public MonoBehaviour objectToTrack;

		public UndoData CurrentBuilder
		{
			get
			{
				return _currentBuilder;
			}
		}

		public bool addToTracking = true;

		private bool _register = true;

		private bool _registered;
		private bool _disabled;
		private bool _inverted;
		private UndoData _currentBuilder;

		public bool Register
		{
			get
			{
				return _register;
			}
			set
			{
				_register = value;
			}
		}

		public bool Inverted
		{
			get
			{
				return _inverted;
			}
			set
			{
				_inverted = value;
			}
		}

		public virtual void Awake()
		{
			// Registration with `CreatorUndoManager` waits a moment, so `Register` can still be
			// set false right after spawning.
			Invoke("RegisterThis", 0.0001f);
			// Any nonzero local y rotation marks the object as inverted.
			if (transform.localEulerAngles.y != 0)
			{
				Inverted = true;
			}
		}

		private void RegisterThis()
		{
			if (!_registered && _register && CreatorUndoManager.Instance)
			{
				_registered = true;
				CreatorUndoManager.Instance.Register(this);
			}
		}

		public void RecordObject(int index)
		{
			_currentBuilder = new UndoData();
			_currentBuilder.stepIndex = index;
			AddRecordData();
			_history.Add(CurrentBuilder);
		}

		public virtual void AddRecordData()
		{
			CurrentBuilder.position = transform.position;
			CurrentBuilder.rotation = transform.rotation;
			CurrentBuilder.scale = transform.localScale;
			CurrentBuilder.objectActive = gameObject.activeSelf;

				
			// `GetFields` returns only public fields, so `[SaveLC]` has no effect on private ones.
			var fields = objectToTrack.GetType().GetFields();
			foreach (var f in fields)
			{
				object[] attrs = f.GetCustomAttributes(true);
				foreach (object attr in attrs)
				{
					if (attr is SaveLC)
					{
						CurrentBuilder.extraValues.Add(new SavedValue(f.Name, f.GetValue(objectToTrack)));
					}
				}
			}

		}

		public void RestoreObject(int index)
		{
			_currentBuilder = _history.FirstOrDefault(x => x.stepIndex == index);
			if (_currentBuilder == null)
			{
				DestroyObject();
				return;
			}

			// A disabled object is re-enabled only when its snapshot says it was active.
			if (_disabled && CurrentBuilder.objectActive)
			{
				ReEnable();
			}

			RestoreRecordData();
			_history.Remove(_currentBuilder);
		}

		public virtual void RestoreRecordData()
		{
			transform.position = CurrentBuilder.position;
			transform.rotation = CurrentBuilder.rotation;
			transform.localScale = CurrentBuilder.scale;

			var fields = objectToTrack.GetType().GetFields();
			foreach (var f in fields)
			{
				object[] attrs = f.GetCustomAttributes(true);
				foreach (object attr in attrs)
				{
					if (attr is SaveLC)
					{
						var val = CurrentBuilder.extraValues.FirstOrDefault(x => x.name.Equals(f.Name));
						// Fields with no saved entry keep their current value.
						if (val != null) f.SetValue(objectToTrack, val.myValue);
					}
				}
			}
		}

		public virtual void DestroyObject()
		{
			CreatorUndoManager.Instance.Remove(this);
			Destroy(gameObject);
		}

		public virtual void ReEnable()
		{
			gameObject.SetActive(true);
			_disabled = false;
		}

		public virtual void Disable()
		{
			gameObject.SetActive(false);
			_disabled = true;
		}
	}


    #region Preserved Attributes

    /// <summary>
    /// Marks fields whose values undo snapshots save and restore by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SaveLC : System.Attribute
    {
        
    }

    [Serializable]
    public class SavedValue
    {
        public string name;
        public object myValue;

        public SavedValue(string name, object value)
        {
            this.name = name;
            myValue = value;
        }
    }

    #endregion
}
