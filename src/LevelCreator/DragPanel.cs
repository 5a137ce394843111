/*
 * Turns a palette entry in a scrolling list into a spawner: drags near the list scroll it, while
 * drags past its right edge spawn dragPrefab through LevelCreatorManager and move the new object
 * with the pointer. On release, blobs and saws are snapped to a track through
 * GroupCreator.CenterObject or destroyed with a flashing icon. Objects that are kept are
 * serialized, registered and selected. Lock state comes from player progress and is checked again
 * whenever the panel is enabled.
 */
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace LevelCreator
{

	public class DragPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public GameObject dragPrefab;
		public int unlocksAtLevel;
		public GameObject lockImage;
		public Image icon;
		public bool canFlash;
		private bool _flashing;
		private Canvas _canvas;
		private ScrollRect _scroller;
		private Rect _scrollBounds;
		private Camera _cam;
		private GameObject _dragging;
		private GroupCreator _group;
		private bool _locked;
		
		/// <summary>
		/// Setting this also shows the lock image and greys the icon, so the visuals follow the
		/// flag.
		/// </summary>
		public bool Locked
		{
			get { return _locked; }
			set
			{
				_locked = value;
				lockImage.SetActive(value);
				icon.color = value ? Color.gray : Color.white;
			}
		}
		
		private void Start()
		{
			_canvas = GetComponentInParent<Canvas>();
			_scroller = GetComponentInParent<ScrollRect>();
			// Cached once at start; OnDrag uses its width as the boundary for spawning.
			_scrollBounds = _scroller.GetComponent<RectTransform>().rect;
			_cam = Camera.main;
			CheckLock();
		}

		void OnEnable()
		{
			CheckLock();
		}

		private void CheckLock()
		{
			// Outside play mode Locked is left as it is; the unlock-all preference, test mode or
			// running in the editor unlock every panel.
			if (Application.isPlaying)
			{
				if (PlayerPrefs.GetInt("UnlockedAll", 0) == 1 || Assets.Scripts.Managers.Manager.LevelManager.UnlockedTestMode || Application.isEditor)
				{
					Locked = false;
					return;
				}
				// Locked while the highest unlocked level does not exceed unlocksAtLevel: with
				// unlocksAtLevel 5, a highest level of 5 stays locked and 6 unlocks.
				Locked = Assets.Scripts.Managers.Manager.Data.Player.Progress.GetHighestUnlockedLevel() <= unlocksAtLevel;	
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			// Forwarding keeps the list scrollable, because this drag handler receives the events
			// instead of the ScrollRect.
			_scroller.OnBeginDrag(eventData);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			_scroller.OnEndDrag(eventData);

			//If we were dragging something
			if (_dragging)
			{
				var bo = _dragging.GetComponent<Assets.Scripts.Components.BaseObject>();
				// CenterObject returns true for objects that need no track, so only blobs and saws
				// that miss a track are discarded here.
				var centered = GroupCreator.CenterObject(bo);

				//If we couldn't link the object to a valid track, destroy
				if (!centered)
				{
					bo.DeathAnim();
					Destroy(_dragging);
					_dragging = null;
					FlashIcon();
					if(bo.GetComponent<Assets.Scripts.Blobs.BaseBlob>())
						LevelCreatorManager.Instance.infoLabel.ShowMessage("Blob must be set on a rope or conveyor");
					if (bo.GetComponent<Assets.Scripts.Items.Obstacles.Saw>())
						LevelCreatorManager.Instance.infoLabel.ShowMessage("Saw must be set on a path");
				}
			}
			
			// Anything still held here was snapped to a track or needed none; it is serialized,
			// then added and selected.
			if (_dragging)
			{
				LevelSerializer.Instance.Serialize();
				LevelCreatorManager.Instance.AddGameObject(_dragging);
				LevelCreatorManager.Instance.SetSelectedObject(_dragging);
			}
			_dragging =  null;
			_group = null;
		}

		public void OnDrag(PointerEventData eventData)
		{
			//Cannot use the creator while the Controller is running
			if (!LevelCreatorManager.Instance.CanAddObject)
			{
				_scroller.OnDrag(eventData);
				return;
			}

			// Dividing by the canvas scale factor turns screen pixels into canvas units. With
			// scale 2, a list width of 200 and x = 400, 200 < 250, so the list scrolls and nothing
			// spawns.
			if (eventData.position.x / _canvas.scaleFactor < _scrollBounds.size.x + 50)
			{
				if (_dragging)
				{
					Destroy(_dragging);
				}
				_scroller.OnDrag(eventData);
				return;
			}
			
			//If Locked, show the locked screen over top
			if (Locked)
			{
				LevelCreatorManager.Instance.lockedPanel.SetActive(true);
				LevelCreatorManager.Instance.lockItemImage.sprite = icon.sprite;
				_scroller.OnDrag(eventData);
				return;
			}
			
			//Are we dragging yet?
			if (!_dragging)
			{
				//No?, make it
				_dragging = LevelCreatorManager.Instance.GenerateAreaObject(dragPrefab, _cam.ScreenToWorldPoint(eventData.position));
				// _group is set only for dragged tracks; these skip clamping and redraw their line
				// on each move.
				_group = _dragging.GetComponent<GroupCreator>();
			}
			else
			{
				//Move it with the mouse
				var point = _cam.ScreenToWorldPoint(eventData.position);
				point.z = _dragging.transform.position.z;
				_dragging.transform.position = point;
				if (!_group)
				{
					// Free objects are clamped by the manager using the object's combined sprite
					// bounds.
					point = LevelCreatorManager.Instance.GetClampedPosition(QuickHits.GetAggregateSpriteBounds(_dragging), point);
				}
				point.z = _dragging.transform.position.z;
				_dragging.transform.position = point;
				if (_group != null)
				{
					_group.UpdateGroup();
				}
			}
		}

		public void FlashIcon()
		{
			// Ignored while a flash is running or when canFlash is off, so two coroutines never
			// write the icon colour at once.
			if (_flashing || !canFlash)
				return;
			StartCoroutine(Flash());
		}
		
		private System.Collections.IEnumerator Flash()
		{
			var timeToFlash = 1f;
			var startingColor = icon.color;
			_flashing = true;
			while (timeToFlash > 0)
			{
				// The flash lasts one second of unscaled time while the colour pulses from white
				// to red using Time.time; the colour from before the flash is restored at the end.
				timeToFlash -= Time.unscaledDeltaTime;
				icon.color = Color.Lerp(Color.white, Color.red, Mathf.Abs(Mathf.Sin(Time.time * 8)));
				yield return null;
			}
			icon.color = startingColor;
			_flashing = false;
		}
	}
}
