// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, RectTransform and Canvas):
// UI components keep their state; canvases are laid out in screen space, with the root canvas
// filling the screen (Screen.width x Screen.height) as an overlay canvas does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		private List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => _listeners.Add(call);

		public void Invoke()
		{
			foreach (UnityAction call in _listeners.ToArray()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class RectTransform : Transform
	{
		private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 _sizeDelta = new Vector2(100f, 100f);
		private Vector2 _pivot = new Vector2(0.5f, 0.5f);

		private Canvas RootCanvas => GetComponent<Canvas>() is Canvas c && c.isRootCanvas ? c : null;

		private Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0f, 0f, Screen.width, Screen.height);

		private Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 a = new Vector2(Mathf.LerpUnclamped(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.LerpUnclamped(_anchorMin.y, _anchorMax.y, _pivot.y));
				return pr.position + Vector2.Scale(pr.size, a);
			}
		}

		private void Keep(Action change)
		{
			Vector2 anchored = anchoredPosition;
			change();
			anchoredPosition = anchored;
		}

		public Vector2 anchorMin { get => _anchorMin; set => Keep(() => _anchorMin = value); }
		public Vector2 anchorMax { get => _anchorMax; set => Keep(() => _anchorMax = value); }
		public Vector2 pivot { get => _pivot; set => _pivot = value; }
		public Vector2 sizeDelta { get => RootCanvas != null ? new Vector2(Screen.width, Screen.height) : _sizeDelta; set => _sizeDelta = value; }

		public Vector2 anchoredPosition
		{
			get => (Vector2)localPosition - AnchorReference;
			set
			{
				Vector2 p = value + AnchorReference;
				localPosition = new Vector3(p.x, p.y, localPosition.z);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 size = RootCanvas != null ? new Vector2(Screen.width, Screen.height) : _sizeDelta + Vector2.Scale(_anchorMax - _anchorMin, ParentRect.size);
				return new Rect(-Vector2.Scale(_pivot, size), size);
			}
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}

		/// <summary>Whether a screen point falls inside this rectangle.</summary>
		internal bool Contains(Vector2 screenPoint) => rect.Contains((Vector2)InverseTransformPoint(screenPoint));
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public float scaleFactor { get; set; } = 1f;

		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

		/// <summary>Places each root canvas over the screen, as Unity drives a screen-space canvas.</summary>
		internal static void Layout()
		{
			foreach (Canvas canvas in Engine.SceneComponents<Canvas>())
			{
				if (!canvas.isRootCanvas) continue;
				canvas.transform.localRotation = Quaternion.identity;
				canvas.transform.localScale = Vector3.one * canvas.scaleFactor;
				canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			}
		}

	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform;

		/// <summary>
		/// This is an empty body: nothing is marked for a mesh rebuild, while Unity's Graphic flags
		/// its vertices to be regenerated.
		/// </summary>
		public virtual void SetVerticesDirty() { }
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{

		public Sprite sprite { get; set; }
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any click on an active button invokes onClick here. Unity's Button answers only the
			// left button and also requires the button to be interactable.
			if (IsActive()) onClick.Invoke();
		}
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		private float _value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;

		public float value
		{
			get => _value;
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == _value) return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}

		private void SetFromPointer(PointerEventData eventData)
		{
			if (!(transform is RectTransform rt)) return;
			Rect r = rt.rect;
			Vector2 local = rt.InverseTransformPoint(eventData.position);
			value = Mathf.Lerp(minValue, maxValue, Mathf.InverseLerp(r.xMin, r.xMax, local.x));
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (IsActive()) SetFromPointer(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (IsActive()) SetFromPointer(eventData);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		public Text textComponent { get; set; }

		private string _text = "";

		public string text
		{
			get => _text;
			set
			{
				_text = value ?? "";
				if (textComponent != null) textComponent.text = _text;
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive()) Select();
		}

		/// <summary>What typing does: the text is replaced.</summary>
		internal void Type(string value) => text = value;
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		private Vector2 _pointerStart;
		private Vector2 _contentStart;
		private bool _dragging;

		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;

		private RectTransform ViewRect => transform as RectTransform;

		public float verticalNormalizedPosition { get => Normalized(1); set => SetNormalized(value, 1); }

		private float Normalized(int axis)
		{
			if (content == null) return 0f;
			float hidden = content.rect.size[axis] - ViewRect.rect.size[axis];
			if (hidden <= 0f) return 0f;
			Vector3 offset = ViewRect.InverseTransformPoint(content.TransformPoint(content.rect.min));
			return Mathf.Clamp01((ViewRect.rect.min[axis] - offset[axis]) / hidden);
		}

		private void SetNormalized(float value, int axis)
		{
			if (content == null) return;
			float hidden = content.rect.size[axis] - ViewRect.rect.size[axis];
			Vector3 offset = ViewRect.InverseTransformPoint(content.TransformPoint(content.rect.min));
			float wanted = ViewRect.rect.min[axis] - value * Mathf.Max(hidden, 0f);
			Vector2 position = content.anchoredPosition;
			position[axis] += wanted - offset[axis];
			content.anchoredPosition = position;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (content == null || !IsActive()) return;
			_pointerStart = eventData.position;
			_contentStart = content.anchoredPosition;
			_dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_dragging || content == null || !IsActive()) return;
			Vector2 delta = eventData.position - _pointerStart;
			if (!horizontal) delta.x = 0f;
			if (!vertical) delta.y = 0f;
			// The content follows the pointer with no clamping, elasticity or inertia. Unity's
			// ScrollRect applies its movement type and keeps the content within bounds.
			content.anchoredPosition = _contentStart + delta;
		}

		public virtual void OnEndDrag(PointerEventData eventData) => _dragging = false;
	}

	public struct UIVertex
	{
		public Vector3 position;

	}

	public class VertexHelper
	{
		private readonly List<UIVertex> _vertices = new List<UIVertex>();
		private readonly List<int> _indices = new List<int>();

		public void Clear() { _vertices.Clear(); _indices.Clear(); }

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in _indices) stream.Add(_vertices[i]);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			foreach (UIVertex v in verts)
			{
				_indices.Add(_vertices.Count);
				_vertices.Add(v);
			}
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic => GetComponent<Graphic>();
		public abstract void ModifyMesh(VertexHelper vh);
	}
}
