using System.Collections.Generic;
using UnityEngine;

namespace LevelCreator
{
	/// <summary>
	/// The editor's undo: each editing step snapshots every registered object, and undo steps
	/// them back one snapshot at a time. Adds and removals are queued while a step runs over the
	/// list, as the game's UndoManager does.
	/// </summary>
	public class CreatorUndoManager : MonoBehaviour
	{
		public static CreatorUndoManager Instance;

		private bool _iterating;
		private int _currentStepIndex;
		private readonly List<CreatorUndoObject> _objects = new List<CreatorUndoObject>();
		private readonly List<CreatorUndoObject> _objToAdd = new List<CreatorUndoObject>();
		private readonly List<CreatorUndoObject> _objToRemove = new List<CreatorUndoObject>();

		private void Awake()
		{
			Instance = this;
		}

		public void Register(CreatorUndoObject obj)
		{
			_objToAdd.Add(obj);
			UpdateLists();
		}

		public void Remove(CreatorUndoObject obj)
		{
			_objToRemove.Add(obj);
			UpdateLists();
		}

		/// <summary>
		/// Snapshots every object before an editing step.
		/// </summary>
		public void RecordStep()
		{
			_iterating = true;
			_currentStepIndex++;
			foreach (CreatorUndoObject obj in _objects)
			{
				obj.RecordObject(_currentStepIndex);
			}
			_iterating = false;
			UpdateLists();
		}

		/// <summary>
		/// Steps every object back to the newest snapshot.
		/// </summary>
		public void Undo()
		{
			if (_currentStepIndex < 1)
			{
				return;
			}
			_iterating = true;
			foreach (CreatorUndoObject obj in _objects)
			{
				obj.RestoreObject(_currentStepIndex);
			}
			_currentStepIndex--;
			_iterating = false;
			UpdateLists();
		}

		private void UpdateLists()
		{
			if (_iterating)
			{
				return;
			}
			_objects.AddRange(_objToAdd);
			foreach (CreatorUndoObject r in _objToRemove)
			{
				_objects.Remove(r);
			}
			_objToAdd.Clear();
			_objToRemove.Clear();
		}
	}
}
