using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Groups;
using Assets.Scripts.Items;
using Assets.Scripts.Items.Obstacles;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LevelCreator
{
	/// <summary>
	/// The level editor's controller: the objects placed in the level, the selected one and the
	/// editor panel that goes with it, the areas, and the grid and bounds objects snap to. A click
	/// on the level (passed on by the background's EventPassthrough) selects what is under it.
	/// </summary>
	public class LevelCreatorManager : MonoBehaviour, IPointerClickHandler
	{
		public static LevelCreatorManager Instance;
		public static InputManager inputManager;
		public static int _maxAreas = 4;

		public InfoLabel infoLabel;
		public GameObject lockedPanel;
		public Image lockItemImage;
		public Image deleteBackgroundBackground;
		public GroupEditorUI groupUI;
		public BladeEditorUI bladeUI;
		public SawEditorUI sawUI;
		public PaintGunEditorUI paintGunUI;
		public SubPanel propertiesPanel;
		public List<SubPanel> subPanels = new List<SubPanel>();
		public float gridSize = 0.25f;

		private readonly List<GameObject> _objects = new List<GameObject>();
		private bool _changingArea;

		public GameObject SelectedObject { get; set; }

		public CreatorUndoObject SelectedBase
		{
			get { return SelectedObject ? SelectedObject.GetComponent<CreatorUndoObject>() : null; }
		}

		public GroupCreator SelectedGroup
		{
			get { return SelectedObject ? SelectedObject.GetComponent<GroupCreator>() : null; }
		}

		/// <summary>
		/// The objects placed in the level.
		/// </summary>
		public IEnumerable<GameObject> Objects
		{
			get { return _objects; }
		}

		/// <summary>
		/// Nothing is added while the camera moves to another area.
		/// </summary>
		public bool CanAddObject
		{
			get { return !_changingArea; }
		}

		private AreaController Areas
		{
			get { return FindObjectOfType<AreaController>(); }
		}

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			inputManager = FindObjectOfType<InputManager>();
		}

		#region Selection

		public void OnPointerClick(PointerEventData eventData)
		{
			Vector2 point = Camera.main.ScreenToWorldPoint(eventData.position);
			GameObject hit = Physics2D.OverlapPointAll(point)
				.Select(c => _objects.FirstOrDefault(o => o && c.transform.IsChildOf(o.transform)))
				.FirstOrDefault(o => o);
			if (hit)
			{
				SetSelectedObject(hit);
			}
			else
			{
				ClearSelection();
			}
		}

		/// <summary>
		/// Selects an object and opens its editor panel.
		/// </summary>
		public void SetSelectedObject(GameObject go)
		{
			ClearSelection(false);
			SelectedObject = go;
			if (propertiesPanel)
			{
				propertiesPanel.Show(true);
				// A property button shows for the kinds it lists: a component's type or the
				// object's own name; one that lists none shows for all.
				string[] kinds = go.GetComponents<Component>().Select(c => c.GetType().Name).Concat(new[] { go.name }).ToArray();
				foreach (PropertyPanel button in propertiesPanel.GetComponentsInChildren<PropertyPanel>(true))
				{
					button.gameObject.SetActive(button.showFor == null || button.showFor.Length == 0 || button.showFor.Intersect(kinds).Any());
				}
			}
			if (go.GetComponent<Saw>())
			{
				sawUI.Init();
			}
			else if (go.GetComponent<Spike>())
			{
				bladeUI.Init();
			}
			else if (go.GetComponent<PaintGun>())
			{
				paintGunUI.UpdateButtons();
			}
			GroupCreator group = SelectedGroup;
			if (group)
			{
				group.ShowHandles();
				group.UpdateGroupData();
				groupUI.UpdateGroupButtons();
			}
		}

		/// <summary>
		/// Deselects; the Properties panel stays up when another object is selected at once, since
		/// its hide would otherwise end after that Show and close it.
		/// </summary>
		public void ClearSelection(bool hideProperties = true)
		{
			if (SelectedGroup)
			{
				SelectedGroup.HideHandles();
			}
			SelectedObject = null;
			HideSecondary();
			if (propertiesPanel && hideProperties)
			{
				propertiesPanel.Hide();
			}
		}

		#endregion

		#region Objects

		/// <summary>
		/// A new object from a palette prefab in the current area; a track gets its editor.
		/// </summary>
		public GameObject GenerateAreaObject(GameObject prefab, Vector3 position)
		{
			position.z = prefab.transform.position.z;
			GameObject go = Instantiate(prefab, position, prefab.transform.rotation);
			go.name = prefab.name;
			BaseGroup group = go.GetComponent<BaseGroup>();
			if (group)
			{
				GroupCreator creator = go.GetComponent<GroupCreator>() ?? go.AddComponent<GroupCreator>();
				creator.Init(group);
			}
			return go;
		}

		/// <summary>
		/// Adds a placed object to the level; a tap on any of its colliders is passed on here to
		/// select it.
		/// </summary>
		public void AddGameObject(GameObject go)
		{
			if (!_objects.Contains(go))
			{
				_objects.Add(go);
				(go.GetComponent<EventPassthrough>() ?? go.AddComponent<EventPassthrough>()).passTo = this;
			}
		}

		/// <summary>
		/// Takes an object out of the level's lists; the caller destroys it.
		/// </summary>
		public void RemoveObject(CreatorUndoObject obj)
		{
			if (!obj)
			{
				return;
			}
			_objects.Remove(obj.gameObject);
			if (CreatorUndoManager.Instance)
			{
				CreatorUndoManager.Instance.Remove(obj);
			}
		}

		/// <summary>
		/// Deletes an object: one that the undo tracks is only deactivated, so an undo brings it
		/// back; others are destroyed. A track takes its attached objects with it.
		/// </summary>
		public void RemoveGameObject(GameObject go)
		{
			GroupCreator group = go.GetComponent<GroupCreator>();
			if (group)
			{
				group.HideHandles();
				group.Destroy();
			}
			CreatorUndoObject tracked = go.GetComponent<CreatorUndoObject>();
			if (tracked)
			{
				tracked.Disable();
				return;
			}
			_objects.Remove(go);
			Destroy(go);
		}

		#endregion

		#region Areas

		public void ChangeArea(Area area)
		{
			ClearSelection();
			_changingArea = true;
			inputManager.OnMoveFinished += AreaReached;
		}

		private void AreaReached()
		{
			inputManager.OnMoveFinished -= AreaReached;
			_changingArea = false;
		}

		/// <summary>
		/// Adds a copy of an area's screen next to it, without the objects placed in it, linked
		/// to it both ways.
		/// </summary>
		public static void CopyAreaInDirection(Direction direction, Area from)
		{
			AreaController areas = Instance.Areas;
			Vector2 offset;
			switch (direction)
			{
				case Direction.Left: offset = new Vector2(-areas.areaSize.x, 0f); break;
				case Direction.Right: offset = new Vector2(areas.areaSize.x, 0f); break;
				case Direction.Up: offset = new Vector2(0f, areas.areaSize.y); break;
				default: offset = new Vector2(0f, -areas.areaSize.y); break;
			}
			Area area = Instantiate(from, from.transform.position + (Vector3)offset, from.transform.rotation, areas.transform);
			area.name = from.name;
			area.id = areas.areas.Max(a => a.id) + 1;
			area.leftId = area.rightId = area.upId = area.downId = 0;
			area.leftDirection = area.rightDirection = area.upDirection = area.downDirection = null;
			Link(from, area, direction);
			areas.areas.Add(area);
			foreach (NavArrow arrow in FindObjectsOfType<NavArrow>())
			{
				arrow.UpdateArrow();
			}
		}

		private static void Link(Area from, Area to, Direction direction)
		{
			switch (direction)
			{
				case Direction.Left:
					from.leftId = to.id; from.leftDirection = to; to.rightId = from.id; to.rightDirection = from; break;
				case Direction.Right:
					from.rightId = to.id; from.rightDirection = to; to.leftId = from.id; to.leftDirection = from; break;
				case Direction.Up:
					from.upId = to.id; from.upDirection = to; to.downId = from.id; to.downDirection = from; break;
				default:
					from.downId = to.id; from.downDirection = to; to.upId = from.id; to.upDirection = from; break;
			}
		}

		#endregion

		#region Placement

		public float GetSnappedValue(float value)
		{
			return Mathf.Round(value / gridSize) * gridSize;
		}

		private Bounds AreaBounds
		{
			get
			{
				AreaController areas = Areas;
				return new Bounds(areas.currentSelectedArea.transform.position, areas.areaSize);
			}
		}

		/// <summary>
		/// Where an object may stand so that all of its sprites stay inside the current area.
		/// </summary>
		public Vector2 GetClampedPosition(Bounds spriteBounds, Vector3 point)
		{
			Bounds area = AreaBounds;
			Vector3 toCentre = spriteBounds.center - point;
			Vector3 extents = spriteBounds.extents;
			return new Vector2(
				Mathf.Clamp(point.x, area.min.x + extents.x - toCentre.x, area.max.x - extents.x - toCentre.x),
				Mathf.Clamp(point.y, area.min.y + extents.y - toCentre.y, area.max.y - extents.y - toCentre.y));
		}

		public Vector2 GetClampedPosition(Vector3 point)
		{
			Bounds area = AreaBounds;
			return new Vector2(Mathf.Clamp(point.x, area.min.x, area.max.x), Mathf.Clamp(point.y, area.min.y, area.max.y));
		}

		#endregion

		#region Editor buttons

		/// <summary>
		/// Saves the level and plays it as its author's test.
		/// </summary>
		public void OnTestClick()
		{
			LevelSerializer.Instance.Serialize();
			PlayerPrefs.SetInt("LevelCreatorMode", 0);
			Assets.Scripts.Managers.Manager.LevelManager.LoadLevelByName("DynamicLevel");
		}

		public void OnUndoClick()
		{
			ClearSelection();
			CreatorUndoManager.Instance.Undo();
		}

		public void OnExitClick()
		{
			LevelSerializer.Instance.Serialize();
			Assets.Scripts.Managers.Manager.LevelManager.LoadLevelByName("LevelCreatorMenu");
		}

		#endregion

		#region Panels

		/// <summary>
		/// Opens one sub-panel; the others, which open at the same place, are hidden.
		/// </summary>
		public void ShowSubPanel(string panelName, bool bounce)
		{
			foreach (SubPanel panel in subPanels.Where(p => !p.panelName.Equals(panelName)))
			{
				panel.Hide();
			}
			subPanels.First(p => p.panelName.Equals(panelName)).Show(bounce);
		}

		public void ShowSubPanelRotate()
		{
			ShowSubPanel("subPanelRotate", true);
		}

		public void ShowSubPanelColor()
		{
			ShowSubPanel("subPanelColor", true);
		}

		/// <summary>
		/// Hides the secondary panels (sliders, colours) of the selection.
		/// </summary>
		public void HideSecondary()
		{
			foreach (SubPanel panel in subPanels)
			{
				panel.Hide();
			}
		}

		#endregion
	}
}
