// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system sends a press, drag
// and release at a screen point to the topmost object under it (UI graphics first, then 2D
// colliders seen through the main camera's Physics2DRaycaster), through the handler interfaces,
// as Unity's input module does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is ignored here; Unity keeps it on the event data.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		/// <summary>
		/// Only the left button exists in this stub; Unity's InputButton also has Right and Middle.
		/// </summary>
		public enum InputButton { Left }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public bool useDragThreshold { get; set; } = true;
		public InputButton button { get; set; }
	}

	/// <summary>Lets the event system find 2D colliders under a screen point through the camera it sits on.</summary>
	public class Physics2DRaycaster : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		private static EventSystem _current;
		private PointerEventData _pointer;

		public static EventSystem current
		{
			get => _current ? _current : _current = Engine.SceneComponents<EventSystem>().FirstOrDefault();
			set => _current = value;
		}

		public int pixelDragThreshold { get; set; } = 10;
		public GameObject currentSelectedGameObject { get; private set; }

		protected override void OnEnable()
		{
			if (!_current) _current = this;
		}

		/// <summary>
		/// This stub only records the object; Unity also sends deselect and select events to the
		/// old and new objects.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

		/// <summary>The objects under a screen point, topmost first: UI graphics, then 2D colliders through the main camera.</summary>
		public static List<GameObject> RaycastAll(Vector2 screenPoint)
		{
			// Unity's RaycastAll takes pointer data and fills a list of RaycastResult through
			// every raycaster. This one is static, returns GameObjects and tests only root
			// canvases and the main camera.
			Canvas.Layout();
			var hits = new List<GameObject>();
			foreach (Canvas canvas in Engine.SceneComponents<Canvas>().Where(c => c.enabled && c.isRootCanvas).OrderByDescending(c => c.sortingOrder))
			{
				var graphics = new List<Graphic>();
				CollectGraphics(canvas.transform, graphics);
				graphics.Reverse();
				hits.AddRange(graphics.Where(g => ((RectTransform)g.transform).Contains(screenPoint)).Select(g => g.gameObject));
			}
			Camera camera = Camera.main;
			Physics2DRaycaster raycaster = camera != null ? camera.GetComponent<Physics2DRaycaster>() : null;
			if (raycaster != null && raycaster.enabled)
			{
				Vector2 world = camera.ScreenToWorldPoint(screenPoint);
				hits.AddRange(Physics2D.OverlapPointAll(world, ~0)
					.OrderByDescending(c => c.GetComponent<Renderer>()?.sortingOrder ?? int.MinValue)
					.ThenBy(c => c.transform.position.z)
					.Select(c => c.gameObject));
			}
			return hits;
		}

		private static void CollectGraphics(Transform t, List<Graphic> found)
		{
			if (!t.gameObject.activeInHierarchy) return;
			if (t.GetComponent<Graphic>() is Graphic g && g.enabled && g.raycastTarget && t is RectTransform) found.Add(g);
			foreach (Transform child in t._children.ToArray()) CollectGraphics(child, found);
		}

		/// <summary>The first object from go up its parents that has a handler of the given kind.</summary>
		public static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
		{
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				if (t.gameObject.GetComponents<T>().Any(h => h is Behaviour b && b.isActiveAndEnabled)) return t.gameObject;
			return null;
		}

		private static void Execute<T>(GameObject go, System.Action<T> call) where T : IEventSystemHandler
		{
			if (go == null) return;
			foreach (T handler in go.GetComponents<T>())
				if (handler is Behaviour b && b.isActiveAndEnabled)
				{
					try { call(handler); }
					catch (System.Exception e) { Debug.LogException(e); }
				}
		}

		private static GameObject ExecuteHierarchy<T>(GameObject go, System.Action<T> call) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(go);
			Execute(handler, call);
			return handler;
		}

		internal void Press(Vector2 screenPoint)
		{
			Input.mousePosition = screenPoint;
			GameObject over = RaycastAll(screenPoint).FirstOrDefault();
			var data = new PointerEventData(this)
			{
				position = screenPoint, pressPosition = screenPoint, eligibleForClick = true
			};
			_pointer = data;
			if (over == null) return;
			GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data)) ?? GetEventHandler<IPointerClickHandler>(over);
			data.pointerPress = pressed;
			data.pointerDrag = GetEventHandler<IDragHandler>(over);
			Execute<IInitializePotentialDragHandler>(data.pointerDrag, h => h.OnInitializePotentialDrag(data));
		}

		internal void Move(Vector2 screenPoint)
		{
			Input.mousePosition = screenPoint;
			PointerEventData data = _pointer;
			if (data == null) return;
			data.position = screenPoint;
			if (data.pointerDrag == null) return;
			if (!data.dragging && (!data.useDragThreshold || (screenPoint - data.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold))
			{
				Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
				data.dragging = true;
			}
			if (!data.dragging) return;
			if (data.pointerPress != data.pointerDrag)
			{
				Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
				data.eligibleForClick = false;
				data.pointerPress = null;
			}
			Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
		}

		internal void Release(Vector2 screenPoint)
		{
			// A release with no press before it first simulates the press, which Unity's input
			// module does not do.
			if (_pointer == null) Press(screenPoint);
			Move(screenPoint);
			PointerEventData data = _pointer;
			GameObject over = RaycastAll(screenPoint).FirstOrDefault();
			Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
			GameObject clickHandler = GetEventHandler<IPointerClickHandler>(over);
			if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
				Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
			else if (data.pointerDrag != null && data.dragging)
				ExecuteHierarchy<IDropHandler>(over, h => h.OnDrop(data));
			if (data.pointerDrag != null && data.dragging)
				Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
			data.dragging = false;
			data.pointerDrag = null;
			data.pointerPress = null;
			_pointer = null;
		}
	}
}
