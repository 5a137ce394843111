// Stand-in for the Unity engine (UnityEngine): the engine's own runtime, which Unity keeps in
// native code: the objects of the loaded scenes, the messages found by name, the frame loop with
// its simulated clock, coroutines, Invoke, destruction at the end of a frame, Instantiate and
// scene loading. The host drives it through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<Component> _pendingAwake = new List<Component>();
		private static readonly List<(Object target, float time)> _destroyQueue = new List<(Object, float)>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
		private static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
		internal static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();

		private static int _loading;
		private static (string name, AsyncOperation operation)? _pendingLoad;
		private static int _fixedStep;

		internal static bool InFrame { get; private set; }
		internal static string ActiveScene { get; private set; } = "";

		/// <summary>Cleared with the engine's state (physics, input, UI).</summary>
		internal static Action OnReset;

		private sealed class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time;
			public float Repeat;
		}

		internal static void Register(GameObject go) => _objects.Add(go);

		internal static bool IsAsset(GameObject go) => go.transform.root.gameObject._isAsset;

		internal static IEnumerable<GameObject> SceneObjects() =>
			_objects.ToArray().Where(go => !go._destroyed && !IsAsset(go));

		internal static IEnumerable<T> SceneComponents<T>() where T : Component
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go._components.ToArray())
					if (c is T t && !c._destroyed) yield return t;
			}
		}

		// ---- messages ----

		private static MethodInfo[] Methods(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
			found = Array.Empty<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] declared = t.GetMethods(AllInstance).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToArray();
				if (declared.Length > 0) { found = declared; break; }
			}
			return _methods[(type, name)] = found;
		}

		/// <summary>Calls a message by name as Unity does, private ones too; a coroutine message is started.</summary>
		internal static bool SendMessage(MonoBehaviour target, string name, object arg = null, bool passArg = false)
		{
			MethodInfo[] candidates = Methods(target.GetType(), name);
			if (candidates.Length == 0) return false;
			MethodInfo method = passArg
				? candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
				  ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0)
				: candidates.FirstOrDefault(m => m.GetParameters().Length == 0) ?? candidates[0];
			if (method == null) return false;
			try
			{
				object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && target) StartCoroutine(target, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		// ---- life cycle ----

		internal static void ComponentAdded(Component c)
		{
			if (IsAsset(c._gameObject)) return;
			if (_loading > 0) _pendingAwake.Add(c);
			else if (c._gameObject.activeInHierarchy) Awaken(c);
		}

		private static void Awaken(Component c)
		{
			if (c._awakened || c._destroyed) return;
			c._awakened = true;
			if (c is MonoBehaviour mb) SendMessage(mb, "Awake");
			if (c is Behaviour b && !c._destroyed) EnabledChanged(b);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b._awakened || b._destroyed) return;
			bool want = b.enabled && b._gameObject.activeInHierarchy;
			if (want == b._enabledCalled) return;
			b._enabledCalled = want;
			if (b is MonoBehaviour mb) SendMessage(mb, want ? "OnEnable" : "OnDisable");
		}

		private static List<GameObject> Subtree(GameObject root)
		{
			var list = new List<GameObject>();
			void Walk(Transform t)
			{
				list.Add(t._gameObject);
				foreach (Transform child in t._children.ToArray()) Walk(child);
			}
			Walk(root._transform);
			return list;
		}

		internal static void ActiveChanged(GameObject root)
		{
			if (IsAsset(root)) return;
			bool active = root.activeInHierarchy;
			foreach (GameObject go in Subtree(root))
			{
				if (go._destroyed) continue;
				foreach (Component c in go._components.ToArray())
				{
					if (active && go.activeInHierarchy)
					{
						if (!c._awakened) { if (_loading == 0) Awaken(c); }
						else if (c is Behaviour b) EnabledChanged(b);
					}
					else if (!active && c is Behaviour b)
					{
						EnabledChanged(b);
						if (b is MonoBehaviour mb) StopCoroutines(mb, co => true);
					}
				}
			}
		}

		private static void FlushAwake()
		{
			while (_pendingAwake.Count > 0 && _loading == 0)
			{
				Component[] pending = _pendingAwake.ToArray();
				_pendingAwake.Clear();
				foreach (Component c in pending)
					if (!c._destroyed && !IsAsset(c._gameObject) && c._gameObject.activeInHierarchy) Awaken(c);
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object target, float delay) => _destroyQueue.Add((target, Time.time + delay));

		internal static void DestroyNow(Object target)
		{
			if (target._destroyed) return;
			if (target is GameObject go)
			{
				List<GameObject> tree = Subtree(go);
				foreach (GameObject g in tree)
					foreach (Component c in g._components.ToArray())
						if (c is Behaviour b && b._enabledCalled) { b._enabledCalled = false; if (b is MonoBehaviour mb) SendMessage(mb, "OnDisable"); }
				foreach (GameObject g in tree)
					foreach (Component c in g._components.ToArray())
						if (c is MonoBehaviour mb && mb._awakened) SendMessage(mb, "OnDestroy");
				go._transform._parent?._children.Remove(go._transform);
				go._transform._parent = null;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g._components) Forget(c);
					g._destroyed = true;
					_objects.Remove(g);
				}
			}
			else if (target is Transform t)
			{
				// Destroying a Transform here destroys its whole GameObject, while Unity refuses
				// and logs an error telling the caller to destroy the GameObject instead.
				DestroyNow(t._gameObject);
			}
			else if (target is Component c)
			{
				if (c is Behaviour b && b._enabledCalled) { b._enabledCalled = false; if (b is MonoBehaviour mb) SendMessage(mb, "OnDisable"); }
				if (c is MonoBehaviour m && m._awakened) SendMessage(m, "OnDestroy");
				c._gameObject._components.Remove(c);
				Forget(c);
			}
			else
			{
				target._destroyed = true;
			}
		}

		private static void Forget(Component c)
		{
			c._destroyed = true;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, co => true);
				_invokes.RemoveAll(i => i.Owner == (object)mb);
			}
		}

		private static void ProcessDestroyQueue()
		{
			var due = _destroyQueue.Where(d => d.time <= Time.time).ToList();
			_destroyQueue.RemoveAll(d => d.time <= Time.time);
			foreach (var d in due) DestroyNow(d.target);
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldPositionStays)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?._gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			_loading++;
			GameObject clone;
			try
			{
				clone = CloneTree(source, null, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
				clone.name = source.name + "(Clone)";
				if (parent != null) clone._transform.SetParent(parent, position.HasValue || worldPositionStays);
				if (position.HasValue) clone._transform.position = position.Value;
				if (rotation.HasValue) clone._transform.rotation = rotation.Value;
				foreach (GameObject go in Subtree(clone))
					_pendingAwake.AddRange(go._components);
			}
			finally
			{
				_loading--;
			}
			FlushAwake();
			return original is GameObject ? clone : map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			map[source] = go;
			go.tag = source.tag;
			go.layer = source.layer;
			go._activeSelf = source._activeSelf;
			Transform transform = go._transform;
			if (source._transform.GetType() != typeof(Transform)) transform = (Transform)go.AddComponent(source._transform.GetType());
			map[source._transform] = transform;
			if (parent != null)
			{
				transform._parent = parent;
				parent._children.Add(transform);
			}
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = go;
				go._components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source._transform._children)
				CloneTree(child._gameObject, transform, map);
			return go;
		}

		private static readonly object Skip = new object();

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(AllInstance))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value = CopyValue(f.GetValue(source), map, depth, engineType);
					if (value != Skip) f.SetValue(target, value);
				}
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool engineType)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _:
					return value;
				case Array array:
					Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
					{
						object element = CopyValue(array.GetValue(i), map, depth + 1, engineType);
						if (element != Skip) newArray.SetValue(element, i);
					}
					return newArray;
			}
			Type type = value.GetType();
			if (type.IsValueType) return value;
			// Delegate fields that are public or marked SerializeField are copied into the clone
			// here, which Unity's serializer does not do for plain C# delegates.
			if (value is Delegate call)
			{
				// A listener wired to an object in the copied tree calls that object's copy, as a
				// persistent listener of a prefab does.
				Delegate[] calls = call.GetInvocationList();
				for (int i = 0; i < calls.Length; i++)
					if (calls[i].Target is Object target && map.TryGetValue(target, out Object copy))
						calls[i] = Delegate.CreateDelegate(calls[i].GetType(), copy, calls[i].Method);
				return Delegate.Combine(calls);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object element in (IList)value)
				{
					object copy = CopyValue(element, map, depth + 1, engineType);
					list.Add(copy == Skip ? null : copy);
				}
				return list;
			}
			// Nested serializable objects are copied only to a depth of eight here, whereas
			// Unity's serializer goes to ten levels.
			if (type.IsSerializable && !(value is Delegate) && depth < 8 && !type.IsGenericType)
			{
				object copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return engineType ? value : Skip;
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner || !owner._gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner?.name}' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner, _root = routine };
			co._stack.Push(routine);
			_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in _coroutines.ToArray())
				if (co._owner == (object)owner && which(co)) Finish(co);
		}

		private static void Finish(Coroutine co)
		{
			co._done = true;
			co._stack.Clear();
			_coroutines.Remove(co);
		}

		private static void Advance(Coroutine co)
		{
			while (!co._done)
			{
				if (!co._owner || !co._owner._gameObject.activeInHierarchy) { Finish(co); return; }
				IEnumerator top = co._stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co._done) return;
				if (!more)
				{
					co._stack.Pop();
					if (co._stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object current = top.Current;
				co._waitingOn = current;
				co._yieldFrame = Time.frameCount;
				co._fixedStep = _fixedStep;
				switch (current)
				{
					case WaitForSeconds wait:
						co._resumeAt = Time.time + wait._seconds;
						return;
					case IEnumerator nested:
						co._stack.Push(nested);
						co._waitingOn = null;
						continue;
					default:
						return;
				}
			}
		}

		private static bool Ready(Coroutine co, bool fixedPhase, bool endOfFrame)
		{
			switch (co._waitingOn)
			{
				case WaitForFixedUpdate _:
					return fixedPhase && _fixedStep > co._fixedStep;
				case WaitForEndOfFrame _:
					return endOfFrame;
				case WaitForSeconds _:
					return !fixedPhase && !endOfFrame && Time.time >= co._resumeAt && Time.frameCount > co._yieldFrame;
				case Coroutine other:
					return !fixedPhase && !endOfFrame && other._done;
				case AsyncOperation op:
					return !fixedPhase && !endOfFrame && op.isDone;
				default:
					return !fixedPhase && !endOfFrame && Time.frameCount > co._yieldFrame;
			}
		}

		private static void ResumeCoroutines(bool fixedPhase, bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToArray())
				if (!co._done && Ready(co, fixedPhase, endOfFrame)) Advance(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat) =>
			_invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + delay, Repeat = repeat });

		internal static void CancelInvoke(MonoBehaviour owner, string method) =>
			_invokes.RemoveAll(i => i.Owner == (object)owner && i.Method == method);

		private static void RunInvokes()
		{
			foreach (InvokeEntry entry in _invokes.ToArray())
			{
				if (entry.Time > Time.time || !_invokes.Contains(entry)) continue;
				if (entry.Repeat > 0f) entry.Time += entry.Repeat;
				else _invokes.Remove(entry);
				if (entry.Owner) SendMessage(entry.Owner, entry.Method);
			}
		}

		// ---- the frame ----

		private static void Broadcast(string message, bool onlyStarted)
		{
			foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>().ToArray())
				if (!mb._destroyed && mb._enabledCalled && (!onlyStarted || mb._started)) SendMessage(mb, message);
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>().ToArray())
			{
				if (mb._started || mb._destroyed || !mb._enabledCalled) continue;
				mb._started = true;
				SendMessage(mb, "Start");
			}
		}

		internal static void Frame()
		{
			if (InFrame) return;
			InFrame = true;
			try
			{
				// Each frame advances the clock by a fixed 1/targetFrameRate seconds, or 1/60 when
				// no rate is set, whereas Unity measures the real time between frames; a target of
				// 30 gives 0.0333 s per frame.
				float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
				Time.frameCount++;
				Time.unscaledDeltaTime = dt;
				Time.unscaledTime += dt;
				// Here this follows the simulated clock, unlike Unity, where realtimeSinceStartup
				// follows the wall clock.
				Time.realtimeSinceStartup = Time.unscaledTime;
				float scaled = dt * Time.timeScale;
				Time.time += scaled;
				Time.timeSinceLevelLoad += scaled;
				Canvas.Layout();
				RunStarts();
				while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1E-6f)
				{
					Time.fixedTime += Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					Broadcast("FixedUpdate", true);
					Physics2D.Step();
					_fixedStep++;
					ResumeCoroutines(true, false);
				}
				Time.deltaTime = scaled;
				RunStarts();
				Broadcast("Update", true);
				foreach (Animator animator in SceneComponents<Animator>().ToArray()) animator.Advance();
				RunInvokes();
				ResumeCoroutines(false, false);
				Broadcast("LateUpdate", true);
				ResumeCoroutines(false, true);
				ProcessDestroyQueue();
			}
			finally
			{
				InFrame = false;
			}
			if (_pendingLoad is { } load)
			{
				_pendingLoad = null;
				PerformLoad(load.name, load.operation);
			}
		}

		// ---- scenes ----

		internal static void LoadScene(string name, AsyncOperation operation)
		{
			if (InFrame) _pendingLoad = (name, operation);
			else PerformLoad(name, operation);
		}

		private static void PerformLoad(string name, AsyncOperation operation)
		{
			foreach (GameObject go in SceneObjects().Where(g => g._transform._parent == null && !g._dontDestroyOnLoad).ToArray())
				DestroyNow(go);
			_destroyQueue.RemoveAll(d => d.target._destroyed);
			ActiveScene = name;
			Time.timeSinceLevelLoad = 0f;
			// A name that was never registered finds no builder, so the old scene is torn down and
			// nothing is built; Unity instead logs an error and keeps the current scene.
			Action build = Scenes.FirstOrDefault(s => s.name == name).build;
			_loading++;
			try
			{
				build?.Invoke();
			}
			finally
			{
				_loading--;
			}
			FlushAwake();
			// The operation is done either within this call or at the end of the frame that asked
			// for it, while Unity finishes an asynchronous load in a later frame at the earliest.
			if (operation != null) operation._isDone = true;
		}

		internal static void Reset()
		{
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && go._transform._parent == null) DestroyNow(go);
			_objects.Clear();
			_pendingAwake.Clear();
			_destroyQueue.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			Scenes.Clear();
			Resources.Clear();
			_pendingLoad = null;
			_loading = 0;
			ActiveScene = "";
			Time.ResetClock();
			Physics2D.Clear();
			OnReset?.Invoke();
		}
	}
}
