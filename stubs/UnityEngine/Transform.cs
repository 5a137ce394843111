// Stand-in for the Unity engine (UnityEngine): Transform, with parent and children and real
// translation, rotation and scale maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
		private Vector3 _localPosition;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;

		internal void CopyFrom(Transform other)
		{
			_localPosition = other._localPosition;
			_localRotation = other._localRotation;
			_localScale = other._localScale;
			_parent = other._parent;
			if (_parent != null) _parent._children[_parent._children.IndexOf(other)] = this;
			_children.AddRange(other._children);
			foreach (Transform child in _children) child._parent = this;
			other._children.Clear();
		}

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Quaternion localRotation { get => _localRotation; set => _localRotation = Quaternion.Normalize(value); }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }

		public Vector3 position
		{
			get => _parent != null ? _parent.TransformPoint(_localPosition) : _localPosition;
			set => _localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => _parent != null ? _parent.rotation * _localRotation : _localRotation;
			set => localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
		}

		public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale;

		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public Transform parent
		{
			get => _parent;
			set => SetParent(value, true);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null) t = t._parent;
				return t;
			}
		}

		public int childCount => _children.Count;

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here, while Unity
		/// throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) => _children[index];

		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == _parent) return;
			for (Transform t = parent; t != null; t = t._parent)
				if (t == this) return;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = _gameObject.activeInHierarchy;
			_parent?._children.Remove(this);
			_parent = parent;
			_parent?._children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = _parent != null ? _parent.lossyScale : Vector3.one;
				_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			if (wasActive != _gameObject.activeInHierarchy) Engine.ActiveChanged(_gameObject);
		}

		private static float Divide(float a, float b) => b == 0f ? a : a / b;

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t._parent)
				if (t == parent) return true;
			return false;
		}

		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current._children)
					if (child.name == part) { next = child; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
			return _parent != null ? _parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = _parent != null ? _parent.InverseTransformPoint(point) : point;
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);

		public void Translate(Vector3 translation, Space relativeTo) =>
			position += relativeTo == Space.World ? translation : TransformDirection(translation);

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = _localRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

	}
}
