using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Groups;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Assets.Scripts.UI;
using UnityEngine;

namespace LevelCreator
{
	/// <summary>
	/// Turns a creator level into scene objects and back: each item is its prefab (found by name
	/// under Resources/LevelCreator/Prefabs), its transform, colour and [SaveLC] values; a track
	/// keeps its anchors as sub-items; areas keep their ids and neighbours.
	/// </summary>
	public class LevelSerializer : MonoBehaviour
	{
		public const string PrefabFolder = "LevelCreator/Prefabs/";
		private const int CreatorVersion = 1;
		private static readonly string[] AreaFields = { "id", "leftId", "rightId", "upId", "downId" };
		private const string PipePressure = "pressure";

		public static LevelSerializer Instance;

		private LevelCreationData _level;

		private static string LevelFolder
		{
			get
			{
				string folder = Path.Combine(Application.persistentDataPath, "levels");
				// Creating an existing folder does nothing, so each access makes sure it exists.
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		private void Awake()
		{
			Instance = this;
			// Mode 1 loads the public level to play; anything else loads the private one to edit.
			bool isPlay = PlayerPrefs.GetInt("LevelCreatorMode", 0) == 1;
			Load(isPlay ? Manager.AWSManager.CurrentLevelObject_Public : Manager.AWSManager.CurrentLevelObject_Private);
		}

		#region Saving

		/// <summary>
		/// Saves the scene as the level being edited; an editing step first records an undo
		/// snapshot.
		/// </summary>
		public void Serialize(bool isEditStep = false)
		{
			// The undo step is recorded even when there is no creator manager to save from.
			if (isEditStep && CreatorUndoManager.Instance)
			{
				CreatorUndoManager.Instance.RecordStep();
			}
			// Without a creator manager, as when playing, nothing is saved.
			if (!LevelCreatorManager.Instance)
			{
				return;
			}
			AreaController areas = FindObjectOfType<AreaController>();
			DateTime now = DateTime.UtcNow;
			_level.modifiedDate = now;
			// The same buckets AWSManager's "today" and "week" queries look for.
			_level.dayOfYear = now.DayOfYear;
			// Days 1 to 6 fall in week 0 and days 7 to 13 in week 1; day 45 falls in week 6.
			_level.week = now.DayOfYear / 7;
			_level.creatorVersion = CreatorVersion;
			_level.areaType = (int)areas.areaType;
			// Inactive and destroyed objects are left out.
			_level.items = LevelCreatorManager.Instance.Objects.Where(o => o && o.activeSelf).Select(ItemOf).ToList();
			_level.areas = areas.areas.Select(AreaItemOf).ToList();
			// Connectors are always saved empty.
			_level.connectors = new List<LevelCreationItemData>();
			// Saving only replaces the level held in memory; nothing is written to disk here.
			Manager.AWSManager.CurrentLevelObject_Private = _level;
		}

		private static LevelCreationItemData TransformItem(GameObject go)
		{
			// Instantiate adds "(Clone)" to the name; stripping it gives the prefab name Spawn
			// looks up.
			return new LevelCreationItemData
			{
				prefabName = go.name.Replace("(Clone)", string.Empty),
				Position = go.transform.position,
				Rotation = go.transform.rotation,
				Scale = go.transform.localScale
			};
		}

		private static LevelCreationItemData ItemOf(GameObject go)
		{
			LevelCreationItemData item = TransformItem(go);
			BaseGroup group = go.GetComponent<BaseGroup>();
			// A group returns here, so no colour, [SaveLC] values or pressure are saved for a
			// track.
			if (group)
			{
				item.isGroup = true;
				item.isClosed = group.closed;
				item.subItems = group.anchors.Select(a =>
				{
					LevelCreationItemData anchor = TransformItem(a.gameObject);
					anchor.extraValues.Add(new SavedValue("canFallOff", a.canFallOff));
					return anchor;
				}).ToList();
				return item;
			}
			Colorable colorable = go.GetComponent<Colorable>();
			if (colorable)
			{
				item.color = colorable.CurrentColor;
			}
			CreatorUndoObject tracked = go.GetComponent<CreatorUndoObject>();
			if (tracked)
			{
				// Only public fields marked [SaveLC] are saved; the attribute is looked up on
				// inherited declarations too.
				foreach (FieldInfo f in SavedFields(tracked))
				{
					item.extraValues.Add(new SavedValue(f.Name, f.GetValue(tracked)));
				}
			}
			// A pipe's pressure is its stream's start speed, which PipeEditorUI sets.
			Pipe pipe = go.GetComponent<Pipe>();
			if (pipe)
			{
				// Saved as a float; loading applies it only when it reads back as one.
				item.extraValues.Add(new SavedValue(PipePressure, pipe.emission.startSpeed));
			}
			return item;
		}

		private static LevelCreationItemData AreaItemOf(Area area)
		{
			LevelCreationItemData item = TransformItem(area.gameObject);
			foreach (string field in AreaFields)
			{
				// Each name must match a public field of Area; a missing one throws.
				item.extraValues.Add(new SavedValue(field, typeof(Area).GetField(field).GetValue(area)));
			}
			return item;
		}

		private static IEnumerable<FieldInfo> SavedFields(object obj)
		{
			return obj.GetType().GetFields().Where(f => f.GetCustomAttributes(typeof(SaveLC), true).Length > 0);
		}

		#endregion

		#region Loading

		private static GameObject Spawn(LevelCreationItemData item)
		{
			// A missing prefab is logged and its item skipped.
			GameObject prefab = Resources.Load<GameObject>(PrefabFolder + item.prefabName);
			if (!prefab)
			{
				Debug.LogError("No creator prefab named " + item.prefabName);
				return null;
			}
			GameObject go = Instantiate(prefab, item.Position, item.Rotation);
			// Named without "(Clone)" so the next save finds the same prefab.
			go.name = item.prefabName;
			go.transform.localScale = item.Scale;
			return go;
		}

		private static object Saved(LevelCreationItemData item, string name)
		{
			// The first value with the name wins; null when there is none.
			SavedValue value = item.extraValues.FirstOrDefault(v => v.name.Equals(name));
			return value != null ? value.myValue : null;
		}

		/// <summary>
		/// Builds the level in the scene; without one, a new level starts in the scene's own area.
		/// </summary>
		private void Load(LevelCreationData level)
		{
			// A new level gets a fresh GUID as its id and empty lists.
			if (level == null)
			{
				DateTime now = DateTime.UtcNow;
				level = new LevelCreationData
				{
					levelId = Guid.NewGuid().ToString(),
					levelName = string.Empty,
					createDate = now,
					modifiedDate = now,
					creatorVersion = CreatorVersion,
					items = new List<LevelCreationItemData>(),
					areas = new List<LevelCreationItemData>(),
					connectors = new List<LevelCreationItemData>()
				};
			}
			_level = level;
			AreaController areas = FindObjectOfType<AreaController>();
			if (areas)
			{
				areas.areaType = (AreaTypes)level.areaType;
				// With no saved areas, the scene's own areas stay.
				if (level.areas != null && level.areas.Count > 0)
				{
					LoadAreas(areas, level.areas);
				}
			}
			var spawned = new List<GameObject>();
			// A null item list is treated as empty.
			foreach (LevelCreationItemData item in level.items ?? new List<LevelCreationItemData>())
			{
				GameObject go = item.isGroup ? LoadGroup(item) : LoadItem(item);
				if (go)
				{
					spawned.Add(go);
				}
			}
			// Blobs and saws join their tracks once every track is built.
			foreach (GameObject go in spawned)
			{
				GroupCreator.CenterObject(go.GetComponent<BaseObject>(), true, false);
				if (LevelCreatorManager.Instance)
				{
					LevelCreatorManager.Instance.AddGameObject(go);
				}
			}
		}

		private static void LoadAreas(AreaController areas, List<LevelCreationItemData> items)
		{
			foreach (Area old in areas.areas)
			{
				// Destroyed at once so the old areas do not stay alongside the new ones until the
				// frame ends.
				DestroyImmediate(old.gameObject);
			}
			areas.areas = new List<Area>();
			foreach (LevelCreationItemData item in items)
			{
				GameObject go = Spawn(item);
				if (!go)
				{
					continue;
				}
				go.transform.SetParent(areas.transform, true);
				Area area = go.GetComponent<Area>();
				foreach (string field in AreaFields)
				{
					// A missing value converts to 0, so an absent id or neighbour reads as 0.
					typeof(Area).GetField(field).SetValue(area, Convert.ToInt32(Saved(item, field)));
				}
				areas.areas.Add(area);
				area.UpdateSprites();
			}
			// The first area is selected; null when none spawned.
			areas.currentSelectedArea = areas.areas.FirstOrDefault();
		}

		private static GameObject LoadItem(LevelCreationItemData item)
		{
			GameObject go = Spawn(item);
			if (!go)
			{
				return null;
			}
			CreatorUndoObject tracked = go.GetComponent<CreatorUndoObject>();
			if (tracked)
			{
				foreach (FieldInfo f in SavedFields(tracked))
				{
					object value = Saved(item, f.Name);
					// An absent value leaves the prefab's own value.
					if (value != null)
					{
						f.SetValue(tracked, value);
					}
				}
			}
			Colorable colorable = go.GetComponent<Colorable>();
			if (colorable)
			{
				colorable.SetColor(item.color);
			}
			if (go.GetComponent<Pipe>() is Pipe pipe && Saved(item, PipePressure) is float pressure)
			{
				pipe.emission.startSpeed = pressure;
			}
			return go;
		}

		private static GameObject LoadGroup(LevelCreationItemData item)
		{
			GameObject go = Spawn(item);
			if (!go)
			{
				return null;
			}
			BaseGroup group = go.GetComponent<BaseGroup>();
			// The prefab's anchors are removed so only the saved ones remain.
			while (group.anchors.Count > 0)
			{
				group.RemoveAnchor(0);
			}
			foreach (LevelCreationItemData sub in item.subItems ?? new List<LevelCreationItemData>())
			{
				group.CreateAnchor();
				// The anchor just created is the last one in the list.
				BaseAnchor anchor = group.anchors[group.anchors.Count - 1];
				anchor.transform.position = sub.Position;
				// A missing or non-bool value gives false.
				anchor.canFallOff = Saved(sub, "canFallOff") is bool canFallOff && canFallOff;
			}
			group.closed = item.isClosed;
			group.Connect(!LevelCreatorManager.Instance);
			if (LevelCreatorManager.Instance)
			{
				GroupCreator creator = go.GetComponent<GroupCreator>() ?? go.AddComponent<GroupCreator>();
				creator.Init(group);
			}
			return go;
		}

		#endregion

		/// <summary>
		/// A level's thumbnail saved on this device, else for a published level the cloud's.
		/// </summary>
		public static void GetLocalThumb(string levelId, bool isPublished, Action<Texture2D> onLoaded)
		{
			string path = Path.Combine(LevelFolder, levelId + ".png");
			if (File.Exists(path))
			{
				// The 2×2 size is replaced by the image's own when it loads.
				var texture = new Texture2D(2, 2);
				texture.LoadImage(File.ReadAllBytes(path));
				onLoaded(texture);
			}
			else if (isPublished)
			{
				Manager.AWSManager.GetLevelThumb(levelId, onLoaded);
			}
		}

		/// <summary>
		/// Keeps a level's thumbnail on this device.
		/// </summary>
		public static void SaveLocalThumb(string levelId, byte[] png)
		{
			// Overwrites any thumbnail already kept for this level.
			File.WriteAllBytes(Path.Combine(LevelFolder, levelId + ".png"), png);
		}
	}
}
