// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour with
// coroutines and Invoke, and the yield instructions the frame loop understands.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		[NonSerialized] internal bool _awakened;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?._transform;

		public string tag
		{
			get => _gameObject.tag;
			set => _gameObject.tag = value;
		}

		public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => _gameObject.GetComponent(type);
		public Component GetComponent(string type) => _gameObject.GetComponent(type);
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);
		public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);

		public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => _gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => _gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			_gameObject.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool _enabledCalled;
		[SerializeField] private bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled => m_Enabled && _gameObject != null && _gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _started;

		public bool useGUILayout { get; set; } = true;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = Engine.FindMethod(GetType(), methodName);
			if (method == null) throw new MissingMethodException(GetType().Name, methodName);
			var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine co = StartCoroutine(routine);
			if (co != null) co._methodName = methodName;
			return co;
		}

		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c._root == routine);

		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);

		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c._methodName == methodName);

		public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

		public void CancelInvoke() => Engine.CancelInvoke(this, null);

		public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

		public bool IsInvoking() => Engine.IsInvoking(this, null);

		public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _root;
		internal readonly System.Collections.Generic.Stack<IEnumerator> _stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal string _methodName;
		internal bool _done;
		internal object _waitingOn;
		internal float _resumeAt;
		internal int _yieldFrame;
		internal int _fixedStep;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float _until;
		public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < _until;
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => !_predicate();
	}

	public class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;
		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => _predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;
		public bool isDone => _isDone;
		public float progress => _isDone ? 1f : 0f;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}
}
