// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with
// destruction, the implicit bool of a destroyed object, Instantiate and the Find functions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

	public class Object
	{
		private static int _nextId;

		[NonSerialized] internal bool _destroyed;
		[NonSerialized] private readonly int _id = ++_nextId;
		[NonSerialized] private string _name = "";

		public string name
		{
			get => this is Component c && c._gameObject != null ? c._gameObject.name : _name;
			set
			{
				if (this is Component c && c._gameObject != null) c._gameObject.name = value;
				else _name = value ?? "";
			}
		}

		public int GetInstanceID() => _id;

		public override string ToString() => $"{name} ({GetType().FullName})";

		public static implicit operator bool(Object obj) => obj is not null && !obj._destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aAlive = a, bAlive = b;
			if (!aAlive || !bAlive) return !aAlive && !bAlive;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

		public override int GetHashCode() => _id;

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			if (obj) Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

		/// <summary>
		/// allowDestroyingAssets is ignored here, and any live object goes straight to
		/// Engine.DestroyNow; Unity refuses to destroy an asset unless this argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (obj) Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject._dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) => Engine.Instantiate(original, null, null, null, false);
		public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
			Engine.Instantiate(original, null, null, parent, instantiateInWorldSpace);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Engine.Instantiate(original, position, rotation, null, true);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
			Engine.Instantiate(original, position, rotation, parent, true);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
			(T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
			(T)Instantiate((Object)original, position, rotation, parent);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go._components)
					if (type.IsInstanceOfType(c) && c) found.Add(c);
			}
			return found.ToArray();
		}
	}
}
