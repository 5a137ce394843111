// Stand-in for the Unity engine (UnityEngine): GameObject, with its components, name, tag, layer
// and active state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal Transform _transform;
		[NonSerialized] internal bool _activeSelf = true;
		[NonSerialized] internal bool _dontDestroyOnLoad;
		[NonSerialized] internal bool _isAsset;
		[NonSerialized] private string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, Array.Empty<Type>()) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			_transform = (Transform)Activator.CreateInstance(transformType, true);
			_transform._gameObject = this;
			_components.Add(_transform);
			Engine.Register(this);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => _transform;
		public int layer { get; set; }

		public string tag
		{
			get => _tag;
			set => _tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
		}

		/// <summary>
		/// This only compares strings, so a tag that is not defined simply gives false here,
		/// whereas Unity reports an error for a tag that isn't defined in the project's tag
		/// manager.
		/// </summary>
		public bool CompareTag(string tag) => _tag == tag;

		public bool activeSelf => _activeSelf;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t._parent)
					if (!t._gameObject._activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (wasActive != activeInHierarchy) Engine.ActiveChanged(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (_transform.GetType() == componentType) return _transform;
				var replacement = (Transform)Activator.CreateInstance(componentType, true);
				replacement._gameObject = this;
				replacement.CopyFrom(_transform);
				_components[_components.IndexOf(_transform)] = replacement;
				_transform._destroyed = true;
				_transform = replacement;
				return replacement;
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			component._gameObject = this;
			_components.Add(component);
			Engine.ComponentAdded(component);
			return component;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() => _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive) =>
			GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			Collect(_transform, type, includeInactive, found);
			return found.ToArray();
		}

		private static void Collect(Transform t, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !t._gameObject.activeInHierarchy) return;
			foreach (Component c in t._gameObject._components)
				if (type.IsInstanceOfType(c) && !c._destroyed) found.Add(c);
			foreach (Transform child in t._children.ToArray())
				Collect(child, type, includeInactive, found);
		}

		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (!t._gameObject.activeInHierarchy) continue;
				Component c = t._gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in _components.ToArray())
				if (c is MonoBehaviour mb && !mb._destroyed)
					received |= Engine.SendMessage(mb, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError($"SendMessage {methodName} has no receiver!");
		}

	}
}
