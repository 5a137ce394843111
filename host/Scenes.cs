// The scenes, built in code as the game's scenes would hold them, with placeholder art: the
// main menu with the persistent Manager and menu canvas, the creator menu, the level editor, the
// creator level, and the numbered levels (each the same small stand-in level), and the prefabs
// and resources the game loads.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.GameData;
using Assets.Scripts.Groups;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Assets.Scripts.Misc;
using Assets.Scripts.Tests;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Widgets;
using Assets.Scripts.Walkthrough;
using LevelCreator;
using PageTurn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The colour of the stand-in level's blobs and of its paint can.</summary>
		public const BlobColor LevelColor = BlobColor.Red;

		/// <summary>
		/// Prefabs built so far, keyed by name. Prefab fills each name once, so every later call
		/// with that name returns the same object and ignores its fill; two different builds
		/// therefore need two names.
		/// </summary>
		private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

		/// <summary>
		/// The build's scene list. Build index 0 is the engine's splash; MenuMain is index 1, as
		/// MenuParent expects, and the numbered levels come after the four menu and creator scenes
		/// (LevelManager auto-pauses scenes above index 4).
		/// </summary>
		internal static void Register()
		{
			// Clearing here means a second Register builds every prefab afresh instead of handing
			// out objects from the earlier build.
			_prefabs.Clear();
			// An empty builder: the splash scene holds no objects.
			EngineHost.RegisterScene("Splash", () => { });
			EngineHost.RegisterScene("MenuMain", MenuMain);
			EngineHost.RegisterScene("LevelCreatorMenu", CreatorMenu);
			EngineHost.RegisterScene("LevelCreator", Editor);
			EngineHost.RegisterScene("DynamicLevel", DynamicLevel);
			for (int i = 0; i < Defaults.LevelsTotal; i++)
			{
				// D3 pads to three digits: i = 0 gives "Level_001", i = 11 gives "Level_012".
				string level = "Level_" + (i + 1).ToString("D3");
				// level is declared inside the loop body, so each lambda keeps its own name rather
				// than the last one the loop reached.
				EngineHost.RegisterScene(level, () => Level(level));
				// Every numbered level gets a walkthrough resource under "Walkthroughs/" plus the
				// scene's name, each holding the same recorded shot.
				EngineHost.AddResource("Walkthroughs/" + level, Walkthrough(level));
			}
			EngineHost.AddResource("LevelCreator/Material_Line", Mat("Material_Line"));
			EngineHost.AddResource("LevelCreator/MoveAnchor", Prefab("MoveAnchor", MoveAnchor));
			// The editor's palette loads its drag prefabs from this same folder with
			// Resources.Load, so these resources have to exist before the LevelCreator scene is
			// built.
			foreach (var item in CreatorPrefabs())
				EngineHost.AddResource(LevelSerializer.PrefabFolder + item.name, item.make());
		}

		/// <summary>
		/// Returns the cached prefab when the name is known; otherwise gets a new one from
		/// EngineHost, runs fill on it and stores it. Prefab calls made inside a fill, as
		/// BlobPrefab does for DeathSplash, are cached under their own names.
		/// </summary>
		private static GameObject Prefab(string name, System.Action<GameObject> fill)
		{
			if (_prefabs.TryGetValue(name, out GameObject prefab)) return prefab;
			prefab = EngineHost.Prefab(name);
			fill(prefab);
			return _prefabs[name] = prefab;
		}

		// ---- shared scene parts ----

		private static Camera SceneCamera()
		{
			// With no rotation the camera looks along +z, so at z -10 everything placed from z -6
			// up to the area background at z 30 lies in front of it.
			GameObject go = New("Main Camera");
			go.tag = "MainCamera";
			go.transform.position = new Vector3(0f, 0f, -10f);
			Camera camera = go.AddComponent<Camera>();
			// An orthographic size is half the view's height, so 5.4 shows 10.8 world units top to
			// bottom, the height the background, poster and test colliders here are given.
			camera.orthographicSize = 5.4f;
			// The Physics2DRaycaster lets the event system send pointer events to objects with 2D
			// colliders, such as the blobs, arrows and background.
			go.AddComponent<Physics2DRaycaster>();
			return camera;
		}

		private static void EventSystem() => New("EventSystem").AddComponent<EventSystem>();

		/// <summary>The level's play: input, areas, splats and aiming.</summary>
		private static InputManager PlayParts()
		{
			// The camera is made first because the background below becomes its child.
			Camera camera = SceneCamera();
			EventSystem();
			// The background moves with the camera, so a swipe reaches it in every area.
			GameObject background = New("Background", camera.transform);
			// Local z 5 under a camera at z -10 puts the background at world z -5.
			background.transform.localPosition = new Vector3(0f, 0f, 5f);
			// OnLayer hands back the collider it was given, so its size is set in the same
			// statement: 19.2 by 10.8, the whole view.
			OnLayer(background.AddComponent<BoxCollider2D>(), "Ignore Raycast").size = new Vector2(19.2f, 10.8f);
			background.GetComponent<BoxCollider2D>().isTrigger = true;
			InputManager input = background.AddComponent<InputManager>();

			GameObject areas = New("Areas");
			AreaController controller = areas.AddComponent<AreaController>();
			// An empty array rather than null, so anything walking the special objects finds none.
			controller.specialObjects = new GameObject[0];
			// A single area is made from the cached Area prefab and given id 1.
			Area first = Object.Instantiate(Prefab("Area", AreaPrefab), areas.transform).GetComponent<Area>();
			first.name = "Area";
			first.id = 1;
			controller.areas.Add(first);

			GameObject splats = New("SplatManager");
			SplatManager splatManager = splats.AddComponent<SplatManager>();
			// Three sprite entries, every one the same blank sprite and blank texture.
			splatManager.spriteList = Enumerable.Range(0, 3).Select(i => new Splat_Sprite { sprite = BlankSprite, blurredTexture = BlankTexture }).ToList();
			splatManager.paintSplashPortalPrefab = Prefab("PaintSplashPortal", p =>
			{
				p.AddComponent<SpriteRenderer>();
				p.AddComponent<PaintSplashPortal>();
			});
			splatManager.backgroundSplatPrefab = Prefab("BackgroundSplat", p =>
			{
				p.AddComponent<MeshFilter>().sharedMesh = SplatMesh();
				p.AddComponent<MeshRenderer>();
				// RaySplat's mf is the mesh filter holding the vertex grid from SplatMesh.
				p.AddComponent<RaySplat>().mf = p.GetComponent<MeshFilter>();
			});
			splatManager.warningMarker = Prefab("WarningMarker", p =>
			{
				p.AddComponent<SpriteRenderer>().sprite = BlankSprite;
				p.AddComponent<WarningSplat>();
			});

			GameObject zone = New("FiringZone");
			FiringZone firingZone = zone.AddComponent<FiringZone>();
			// The trajectory line hangs under the firing zone.
			firingZone.trajectory = New("Trajectory", zone.transform, false).AddComponent<LineRenderer>();
			// The input manager is returned so a level can place objects relative to the
			// background and the editor can add its passthrough to it.
			return input;
		}

		/// <summary>A 12 x 12 grid of vertices over a two-unit square, as the splat's ray sweep reads it.</summary>
		private static Mesh SplatMesh()
		{
			// Vertex (x, y) is stored at index y * 12 + x, row by row. Each coordinate is index /
			// 5.5 - 1: index 0 gives -1 and index 11 gives 11 / 5.5 - 1 = 1, so the grid spans -1
			// to 1 in steps of about 0.18.
			var vertices = new Vector3[144];
			for (int y = 0; y < 12; y++)
				for (int x = 0; x < 12; x++)
					vertices[y * 12 + x] = new Vector3(x / 5.5f - 1f, y / 5.5f - 1f, 0f);
			// Only vertices are set; the mesh has no triangles.
			return new Mesh { name = "Splat", vertices = vertices };
		}

		// ---- prefabs ----

		private static GameObject BlobPrefab() => Prefab("Blob", blob =>
		{
			// A collider of radius 0.5, so a blob is one world unit across.
			OnLayer(blob.AddComponent<CircleCollider2D>(), "Blobs", "Paint").radius = 0.5f;
			blob.AddComponent<Rigidbody2D>();
			SpriteRenderer look = blob.AddComponent<SpriteRenderer>();
			look.sprite = BlankSprite;
			// Order 10 draws blobs above default sprites and below the area arrows (15) and the
			// anchor handles (20).
			look.sortingOrder = 10;
			BaseBlob b = blob.AddComponent<BaseBlob>();
			// Set writes the field named _currentColor; the goal gets the same LevelColor, so the
			// level's blobs and can share one colour.
			Set(b, "_currentColor", LevelColor);
			b.uiInput = New("Input", blob.transform);
			b.spriteObject = New("Sprite", blob.transform);
			b.spritePivot = New("Pivot", blob.transform);
			// The finger and the butt are made with false as New's third argument, unlike the
			// blob's other parts.
			b.fingerObject = New("Finger", blob.transform, false);
			b.ringObject = New("Ring", blob.transform);
			// The butt's smaller collider, radius 0.3, is both the blob's secondaryCollider and
			// the transform Blob_Animation moves.
			GameObject butt = New("Butt", blob.transform, false);
			OnLayer(butt.AddComponent<CircleCollider2D>(), "Blobs").radius = 0.3f;
			b.secondaryCollider = butt;
			b.HandOne = WorldSprite("HandOne", blob.transform, Vector3.zero, Vector2.one * 0.2f, Color.white).gameObject;
			b.HandTwo = WorldSprite("HandTwo", blob.transform, Vector3.zero, Vector2.one * 0.2f, Color.white).gameObject;
			// Both hands start inactive.
			b.HandOne.SetActive(false);
			b.HandTwo.SetActive(false);
			GameObject animation = New("Animation", blob.transform);
			animation.AddComponent<Animator>();
			animation.AddComponent<Blob_Animation>().butt = butt.transform;
			// The death splash is a cached prefab of its own, so every blob made from this prefab,
			// in levels and in the power-up manager, shares one splash object.
			b.deathSplashPrefab = Prefab("DeathSplash", splash =>
			{
				// A one-second particle system whose particles do not collide.
				splash.AddComponent<ParticleSystem>().duration = 1f;
				splash.GetComponent<ParticleSystem>().collides = false;
				splash.AddComponent<DeathSplash>();
			});
		});

		private static void RopePrefab(GameObject rope) => Track(rope, GroupType.Rope, "RopeLine", "Ropes", "Ropes");

		private static void WallPrefab(GameObject wall)
		{
			OnLayer(wall.AddComponent<BoxCollider2D>(), "Obstacle", "Wall");
			wall.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			// Scale stretches the wall to ten times its height.
			wall.transform.localScale = new Vector3(1f, 10f, 1f);
		}

		private static void GoalPrefab(GameObject can)
		{
			// Scale makes the can 2 by 1.5 units, and the collider added next scales with it.
			can.transform.localScale = new Vector3(2f, 1.5f, 1f);
			// A trigger, so a blob passes into the can's area instead of bouncing off it.
			OnLayer(can.AddComponent<BoxCollider2D>(), "Default", "Goal").isTrigger = true;
			can.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Goal goal = can.AddComponent<Goal>();
			Set(goal, "_currentColor", LevelColor);
			goal.shinyRim = WorldSprite("Rim", can.transform, Vector3.zero, Vector2.one, Color.white);
			goal.spotlight = WorldSprite("Spotlight", can.transform, Vector3.zero, Vector2.one, Color.white);
			goal.jetSprite = WorldSprite("Jet", can.transform, Vector3.zero, Vector2.one, Color.white);
			// The jet sprite starts disabled.
			goal.jetSprite.enabled = false;
			goal.jetAnimator = goal.jetSprite.gameObject.AddComponent<Animator>();
			// The jet animator gets a controller named Jet with one state, GoalAnimation, added
			// with the value 1f.
			goal.jetAnimator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Jet" };
			goal.jetAnimator.runtimeAnimatorController.AddState("GoalAnimation", 1f);
			GameObject slow = New("SlowDownArea", can.transform);
			OnLayer(slow.AddComponent<CircleCollider2D>(), "Ignore Raycast").isTrigger = true;
			// A 0.75-unit trigger circle around the can, on Ignore Raycast, carries the
			// SlowDownArea the goal keeps.
			slow.GetComponent<CircleCollider2D>().radius = 0.75f;
			goal.slowDownArea = slow.AddComponent<SlowDownArea>();
		}

		private static void StarPrefab(GameObject star)
		{
			// The star is a 0.4-unit trigger, so a blob passes through it rather than stopping on
			// it.
			OnLayer(star.AddComponent<CircleCollider2D>(), "Stars").isTrigger = true;
			star.GetComponent<CircleCollider2D>().radius = 0.4f;
			star.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			star.AddComponent<LevelStar>();
		}

		/// <summary>An area: its background for each area type, the play area a blob dies leaving, and its four arrows to the neighbouring areas, clear of the HUD and the editor's panels.</summary>
		private static void AreaPrefab(GameObject area)
		{
			Area a = area.AddComponent<Area>();
			// One blank sprite for each AreaTypes name. Enum.GetNames orders names by value, so
			// backgrounds[i] lines up with the i-th value, and entry 0 becomes the sprite shown at
			// first.
			a.backgrounds = System.Enum.GetNames(typeof(AreaTypes)).Select(Blank).ToArray();
			// At z 30 the area background sits behind every other object, and at 19.2 by 10.8 it
			// fills the view.
			a.background = WorldSprite("AreaBackground", area.transform, new Vector3(0f, 0f, 30f), new Vector2(19.2f, 10.8f), Color.gray);
			a.background.sprite = a.backgrounds[0];
			GameObject playArea = New("PlayArea", area.transform);
			OnLayer(playArea.AddComponent<BoxCollider2D>(), "Default", "PlayArea").isTrigger = true;
			// At 19.2 by 12 the play area is 1.2 units taller than the view, so a blob can go 0.6
			// units past the top or bottom edge and still be inside it.
			playArea.GetComponent<BoxCollider2D>().size = new Vector2(19.2f, 12f);
			// Area-local centres for the four arrows; each arrow is 0.8 units across.
			var arrows = new (Direction direction, Vector2 at)[] { (Direction.Left, new Vector2(-6.5f, 3f)), (Direction.Right, new Vector2(5.5f, 3f)), (Direction.Up, new Vector2(-4.5f, 4.5f)), (Direction.Down, new Vector2(-4f, -4.6f)) };
			foreach (var (direction, at) in arrows)
			{
				SpriteRenderer look = WorldSprite(direction + "Arrow", area.transform, at, Vector2.one * 0.8f, Color.white);
				// Order 15 draws the arrows over blobs (10) and under anchor handles (20).
				look.sortingOrder = 15;
				// A trigger collider on the UI layer gives the arrow something for pointer
				// raycasts to hit without pushing blobs.
				OnLayer(look.gameObject.AddComponent<CircleCollider2D>(), "UI").isTrigger = true;
				NavArrow arrow = look.gameObject.AddComponent<NavArrow>();
				arrow.direction = direction;
				arrow.spriteRenderer = look;
			}
		}

		private static void MoveAnchor(GameObject handle)
		{
			// A trigger collider so the handle can be pointed at without colliding; order 20 draws
			// it above blobs and arrows.
			handle.AddComponent<CircleCollider2D>().isTrigger = true;
			SpriteRenderer look = handle.AddComponent<SpriteRenderer>();
			look.sprite = BlankSprite;
			look.sortingOrder = 20;
			handle.AddComponent<AnchorHandle>();
		}

		/// <summary>A level's walkthrough: the recorded shot that puts a blob in the stand-in level's can.</summary>
		private static TextAsset Walkthrough(string level)
		{
			// One step for blob 1, one second in: it fires from FireFrom (-3, -1), pulled back to
			// FireFrom + GoalPull = (-4.153, -0.797), with its target at the can, (0, -4); the
			// level's time is 30.
			var walkthrough = new Walkthrough
			{
				levelName = level,
				levelTime = 30f,
				stepsInWalkthrough = new List<WalkthroughStep>
				{
					new WalkthroughStep
					{
						blobId = 1, timeInteracted = 1f,
						fireFrom = new WalkthroughPosition(Level1.FireFrom),
						pullbackLocation = new WalkthroughPosition(Level1.FireFrom + Level1.GoalPull),
						targetPoint = new WalkthroughPosition(Level1.GoalPosition)
					}
				}
			};
			// FileSerializer returns the bytes through the out parameter; they become the content
			// of a TextAsset named for the level.
			Assets.Scripts.Utilities.FileSerializer.Serialize(walkthrough, out byte[] data);
			return new TextAsset(data) { name = level };
		}

		/// <summary>The developer tools (TestImage, TestSplat), put in only when GAME_TEST_TOOLS is 1.</summary>
		private static bool TestTools => System.Environment.GetEnvironmentVariable("GAME_TEST_TOOLS") == "1";

		// ---- the stand-in level ----

		/// <summary>Where the stand-in level puts things, and the pulls that aim its shots.</summary>
		public static class Level1
		{
			/// <summary>
			/// The rope centre and the first blob's start are one point, so blob 1 begins in the
			/// middle of the rope and the second blob one unit left of it. FireFrom lies two units
			/// right of that centre. GoalPull is about 1.17 units long (1.153² + 0.203² ≈ 1.37),
			/// and WallPull about 2.09 (2² + 0.6² = 4.36).
			/// </summary>
			public static readonly Vector2 RopeCentre = new Vector2(-5f, -1f);
			public static readonly Vector2 BlobStart = new Vector2(-5f, -1f);
			public static readonly Vector2 SecondBlobStart = new Vector2(-6f, -1f);
			public static readonly Vector2 WallPosition = new Vector2(7f, 0f);
			public static readonly Vector2 GoalPosition = new Vector2(0f, -4f);
			public static readonly Vector2 StarPosition = new Vector2(-1.5f, 1.5f);
			/// <summary>The rope's right end, where the shots below start.</summary>
			public static readonly Vector2 FireFrom = new Vector2(-3f, -1f);
			/// <summary>Pulling back this way from FireFrom drops the blob in the can.</summary>
			public static readonly Vector2 GoalPull = new Vector2(-1.153f, 0.203f);
			/// <summary>Pulling back this way from FireFrom sends the blob at the wall.</summary>
			public static readonly Vector2 WallPull = new Vector2(-2f, -0.6f);
		}

		private static void Level(string name)
		{
			// PlayParts runs first, so camera, input, area and firing zone exist before the
			// level's own objects.
			InputManager input = PlayParts();
			// Only Level_001 and Level_002 get a tutorial object, each of a different kind; other
			// levels have none.
			if (name == "Level_001") New("Tutorial").AddComponent<LevelOneTutorial>();
			if (name == "Level_002") New("Tutorial").AddComponent<SplatTutorial>();
			// TestTools reads the environment on each use, so the variable is checked whenever a
			// level scene is built.
			if (TestTools)
			{
				GameObject tool = New("TestSplat");
				// Vector3.back is (0, 0, -1), so the tool sits one unit nearer the camera than the
				// background, at world z -6, with a collider of the same 19.2 by 10.8.
				tool.transform.position = input.transform.position + Vector3.back;
				tool.AddComponent<BoxCollider2D>().size = new Vector2(19.2f, 10.8f);
				// The tool gets the same cached Blob prefab the level's blobs are made from.
				tool.AddComponent<TestSplat>().blobPrefab = BlobPrefab();
			}
			GameObject rope = Object.Instantiate(Prefab("Rope", RopePrefab), Level1.RopeCentre, Quaternion.identity);
			rope.name = "Rope";
			BaseGroup group = rope.GetComponent<BaseGroup>();
			// Connect runs before the lookup; the blobs' startingRope is whatever EdgeCollider2D
			// is then under contentParent, and GetComponentInChildren gives null if there is none.
			group.Connect();
			Collider2D ropeCollider = group.contentParent.GetComponentInChildren<EdgeCollider2D>();
			// The post-increment gives the first blob Id 1 and the second Id 2, named "Blob" and
			// "Blob2"; the walkthrough's blobId 1 is therefore the blob at the rope's centre.
			int id = 1;
			foreach (Vector2 start in new[] { Level1.BlobStart, Level1.SecondBlobStart })
			{
				GameObject blob = Object.Instantiate(BlobPrefab(), start, Quaternion.identity);
				blob.name = id == 1 ? "Blob" : "Blob" + id;
				BaseBlob b = blob.GetComponent<BaseBlob>();
				b.Id = id++;
				b.startingRope = ropeCollider;
			}
			// Instantiate names each copy with a "(Clone)" suffix; renaming gives the wall, can
			// and star plain names.
			Object.Instantiate(Prefab("LevelWall", WallPrefab), Level1.WallPosition, Quaternion.identity).name = "Wall";
			Object.Instantiate(Prefab("Goal", GoalPrefab), Level1.GoalPosition, Quaternion.identity).name = "Goal";
			Object.Instantiate(Prefab("Star", StarPrefab), Level1.StarPosition, Quaternion.identity).name = "Star";
			// The poster has no parent, sits at z -1 in front of the play objects and covers the
			// whole 19.2 by 10.8 view.
			WorldSprite("Poster", null, new Vector3(0f, 0f, -1f), new Vector2(19.2f, 10.8f), Color.gray).gameObject.AddComponent<BackgroundPoster>();
		}

		// ---- the creator's scenes ----

		private static Canvas SceneCanvas(string name)
		{
			// A null parent makes the canvas a root UI object.
			RectTransform root = Ui(name, null);
			Canvas canvas = root.gameObject.AddComponent<Canvas>();
			// Order 1 keeps each scene's canvas under the menu canvas, which uses order 2.
			canvas.sortingOrder = 1;
			return canvas;
		}

		/// <summary>
		/// The creator's test play: the same play parts as a level, with the test, success and
		/// failure panels on a canvas above them.
		/// </summary>
		private static void DynamicLevel()
		{
			PlayParts();
			Transform canvas = SceneCanvas("CreatorCanvas").transform;
			LevelCreatorUI ui = New("LevelCreatorUI", canvas).AddComponent<LevelCreatorUI>();
			ui.testPanel = Ui("TestPanel", canvas, new Vector2(0, 480), new Vector2(600, 100), false).gameObject;
			// Stars at x -50, 50 and 150: i runs 1 to 3 in -150 + 100i.
			ui.stars = Enumerable.Range(1, 3).Select(i => Star("TestStar" + i, ui.testPanel.transform, new Vector2(-150 + 100 * i, 0))).ToArray();
			// Its name comes from the panel's, "TestPanelEdit", so it differs from the failure
			// panel's "TestEdit".
			UiButton(ui.testPanel.name + "Edit", ui.testPanel.transform, new Vector2(250, 0), "Edit", ui.OnEditClick);
			ui.successPanel = Img("SuccessPanel", canvas, new Vector2(0, 0), new Vector2(800, 500), Color.white, false).gameObject;
			ui.levelNameInput = Field("LevelName", ui.successPanel.transform, new Vector2(0, 100));
			// Save and Publish share OnSaveClick; the flag is false for Save and true for Publish.
			UiButton("Save", ui.successPanel.transform, new Vector2(-150, -100), "Save", () => ui.OnSaveClick(false));
			UiButton("Publish", ui.successPanel.transform, new Vector2(150, -100), "Publish", () => ui.OnSaveClick(true));
			ui.failurePanel = Img("FailurePanel", canvas, new Vector2(0, 0), new Vector2(800, 500), Color.white, false).gameObject;
			UiButton("TestRetry", ui.failurePanel.transform, new Vector2(-150, 0), "Retry", ui.OnRetryClick);
			UiButton("TestEdit", ui.failurePanel.transform, new Vector2(150, 0), "Edit", ui.OnEditClick);
			// The serializer is added after all of the UI.
			New("LevelSerializer").AddComponent<LevelSerializer>();
		}

		private static void Editor()
		{
			// The manager wakes first, so the areas' arrows know they are in the editor.
			LevelCreatorManager manager = New("LevelCreatorManager").AddComponent<LevelCreatorManager>();
			InputManager input = PlayParts();
			New("CreatorUndoManager").AddComponent<CreatorUndoManager>();
			// EventPassthrough on the background's input object passes events on to the editor
			// manager.
			input.gameObject.AddComponent<EventPassthrough>().passTo = manager;
			Transform canvas = SceneCanvas("EditorCanvas").transform;
			manager.infoLabel = Img("InfoLabel", canvas, new Vector2(0, 400), new Vector2(900, 80), Color.white, false).gameObject.AddComponent<InfoLabel>();
			manager.infoLabel.label = Label("InfoText", manager.infoLabel.transform, "");
			manager.lockedPanel = Img("LockedPanel", canvas, Vector2.zero, new Vector2(600, 400), Color.white, false).gameObject;
			manager.lockItemImage = Img("LockItem", manager.lockedPanel.transform, Vector2.zero, new Vector2(100, 100));
			UiButton("LockedClose", manager.lockedPanel.transform, new Vector2(0, -120), "OK", () => manager.lockedPanel.SetActive(false));
			manager.deleteBackgroundBackground = Img("DeleteBackground", canvas, new Vector2(800, -450), new Vector2(100, 100));
			EditorPanels(manager, canvas);

			// The palette is a 240-wide strip at the left edge (x -840), 1080 high, the full
			// canvas height.
			RectTransform palette = Img("Palette", canvas, new Vector2(-840, 0), new Vector2(240, 1080)).rectTransform;
			ScrollRect scroll = palette.gameObject.AddComponent<ScrollRect>();
			scroll.horizontal = false;
			// The content is 200 units tall per palette row: six items give 1200.
			scroll.content = Ui("PaletteContent", palette, Vector2.zero, new Vector2(240, 200 * Palette.Length));
			// Anchoring and pivoting at the top centre makes anchoredPosition zero the list's top,
			// with row positions measured down from it.
			scroll.content.anchorMin = scroll.content.anchorMax = scroll.content.pivot = new Vector2(0.5f, 1f);
			scroll.content.anchoredPosition = Vector2.zero;
			for (int row = 0; row < Palette.Length; row++)
			{
				string item = Palette[row];
				// Row r's icon centre is 100 + 200r below the top: row 0 at -100, row 1 at -300;
				// each icon is 160 high, leaving 40 between rows.
				Image icon = Img("Drag" + item, scroll.content, new Vector2(0, -100 - 200 * row), new Vector2(200, 160));
				icon.rectTransform.anchorMin = icon.rectTransform.anchorMax = new Vector2(0.5f, 1f);
				DragPanel drag = icon.gameObject.AddComponent<DragPanel>();
				// Resources.Load gives null when nothing was added under that path.
				drag.dragPrefab = Resources.Load<GameObject>(LevelSerializer.PrefabFolder + item);
				drag.icon = icon;
				// The first five rows get -1, every later row 0.
				drag.unlocksAtLevel = row < 5 ? -1 : 0;
				drag.lockImage = Ui(item + "Lock", icon.transform, Vector2.zero, new Vector2(50, 50), false).gameObject;
			}
			// Test, Undo and Exit sit along the top at x 800, 500 and 200.
			UiButton("Test", canvas, new Vector2(800, 480), "Test", manager.OnTestClick);
			UiButton("Undo", canvas, new Vector2(500, 480), "Undo", manager.OnUndoClick);
			UiButton("Exit", canvas, new Vector2(200, 480), "Exit", manager.OnExitClick);
			New("LevelSerializer").AddComponent<LevelSerializer>();
		}

		/// <summary>
		/// The creator menu has a camera and event system but no play parts.
		/// </summary>
		private static void CreatorMenu()
		{
			SceneCamera();
			EventSystem();
			Transform canvas = SceneCanvas("CreatorMenuCanvas").transform;
			LevelCreatorMenu menu = New("LevelCreatorMenu", canvas).AddComponent<LevelCreatorMenu>();
			// My levels on the left half and Discover on the right, each 800 square.
			menu.myLevelsContent = Ui("MyLevels", canvas, new Vector2(-480, 0), new Vector2(800, 800));
			menu.discoverContent = Ui("Discover", canvas, new Vector2(480, 0), new Vector2(800, 800));
			// The two card prefabs need two names: the cache is keyed by name, so one shared name
			// would give both lists the first card built.
			menu.myLevelPrefab = Prefab("MyLevelCard", p => LevelCard(p, true)).GetComponent<PanelLevel>();
			menu.discoverLevelPrefab = Prefab("DiscoverLevelCard", p => LevelCard(p, false)).GetComponent<PanelLevel>();
			UiButton("NewLevel", canvas, new Vector2(-800, 480), "New level", menu.OnCreateClick);
			UiButton("MyLevelsTab", canvas, new Vector2(-500, 480), "My levels", menu.ShowMyLevels);
			// ShowDiscover takes 0 for Newest, 1 for Today, 2 for Week and 3 for All time.
			UiButton("Newest", canvas, new Vector2(-200, 480), "Newest", () => menu.ShowDiscover(0));
			UiButton("Today", canvas, new Vector2(100, 480), "Today", () => menu.ShowDiscover(1));
			UiButton("Week", canvas, new Vector2(400, 480), "Week", () => menu.ShowDiscover(2));
			UiButton("AllTime", canvas, new Vector2(700, 480), "All time", () => menu.ShowDiscover(3));
			menu.searchInput = Field("Search", canvas, new Vector2(-300, -480));
			UiButton("SearchGo", canvas, new Vector2(100, -480), "Search", menu.OnSearchClick);
			UiButton("CreatorBack", canvas, new Vector2(800, -480), "Back", menu.OnBackClick);
			menu.usernamePanel = Img("UsernamePanel", canvas, Vector2.zero, new Vector2(800, 400), Color.white, false).gameObject;
			menu.usernameInput = Field("Username", menu.usernamePanel.transform, new Vector2(0, 60));
			// The taken message is hidden until the menu shows it.
			menu.usernameTaken = Label("UsernameTaken", menu.usernamePanel.transform, "That name is taken", new Vector2(0, -40)).gameObject;
			menu.usernameTaken.SetActive(false);
			UiButton("UsernameOk", menu.usernamePanel.transform, new Vector2(0, -130), "OK", menu.OnUsernameSubmit);
			menu.sharePanel = Img("SharePanel", canvas, Vector2.zero, new Vector2(800, 400), Color.white, false).gameObject.AddComponent<SharePanel>();
			menu.sharePanel.txtLevelName = Label("ShareName", menu.sharePanel.transform, "", new Vector2(0, 80));
			menu.sharePanel.btnShare = UiButton("ShareGo", menu.sharePanel.transform, new Vector2(-150, -100), "Share", menu.sharePanel.OnShareClick).gameObject;
			UiButton("ShareClose", menu.sharePanel.transform, new Vector2(150, -100), "Close", menu.sharePanel.OnCloseClick);
			menu.loadingPanel = Img("Loading", canvas, Vector2.zero, new Vector2(400, 200), Color.white, false).gameObject;
		}

		private static void LevelCard(GameObject card, bool mine)
		{
			// Each card is 760 by 300, drawn with the blank sprite.
			card.AddComponent<RectTransform>().sizeDelta = new Vector2(760, 300);
			card.AddComponent<Image>().sprite = BlankSprite;
			PanelLevel panel = card.AddComponent<PanelLevel>();
			panel.isLocal = mine;
			panel.txtTitle = Label("Title", card.transform, "", new Vector2(0, 100));
			panel.txtAuthor = Label("Author", card.transform, "", new Vector2(0, 40));
			panel.txtRating = Label("Rating", card.transform, "", new Vector2(200, 40));
			panel.txtPlayedNumber = Label("Plays", card.transform, "", new Vector2(-200, -20));
			panel.txtCompletionPercentage = Label("Completion", card.transform, "", new Vector2(200, -20));
			panel.ratingImage = Img("RatingImage", card.transform, new Vector2(300, 100), new Vector2(60, 60));
			// All six rating sprites are the same blank sprite.
			panel.rating0 = panel.rating1 = panel.rating2 = panel.rating3 = panel.rating4 = panel.rating5 = BlankSprite;
			// Report is built on both kinds of card, with !mine as UiButton's last argument.
			panel.btnReport = UiButton("Report", card.transform, new Vector2(300, -100), "Report", panel.OnReportClick, !mine).gameObject;
			// Own levels get Edit, Delete and Share; others' levels get Play and Rate, all on the
			// row at y -100.
			if (mine)
			{
				UiButton("Edit", card.transform, new Vector2(-250, -100), "Edit", panel.OnEditClick);
				UiButton("Delete", card.transform, new Vector2(0, -100), "Delete", panel.OnDeleteClick);
				UiButton("Share", card.transform, new Vector2(250, -100), "Share", panel.OnShareClick);
			}
			else
			{
				UiButton("PlayLevel", card.transform, new Vector2(-250, -100), "Play", panel.OnPlayClick);
				UiButton("Rate", card.transform, new Vector2(0, -100), "Rate", panel.OnRateClick);
			}
		}

		/// <summary>
		/// A gray star with a yellow "Filled" child of the same size; the gray star's transform is
		/// returned.
		/// </summary>
		private static Transform Star(string name, Transform parent, Vector2 position)
		{
			Image star = Img(name, parent, position, new Vector2(80, 80), Color.gray);
			Img(name + "Filled", star.transform, Vector2.zero, new Vector2(80, 80), Color.yellow, false);
			return star.transform;
		}

		// ---- the main menu ----

		private static void MenuMain()
		{
			SceneCamera();
			EventSystem();
			// When MenuMain loads again while a Manager exists, neither the menu canvas nor the
			// Manager is built a second time; only the camera and event system are.
			if (Object.FindObjectOfType<Manager>() == null)
			{
				// The canvas comes first because ManagerObject takes its LevelUI.
				MenuParent menu = MenuCanvas();
				ManagerObject(menu);
			}
		}

		private static void ManagerObject(MenuParent menu)
		{
			GameObject go = New("Manager");
			Manager manager = go.AddComponent<Manager>();
			// Set writes each manager field by name; all of these components live on the one
			// Manager object.
			Set(manager, "_data", go.AddComponent<DataManager>());
			Set(manager, "_game", go.AddComponent<GameManager>());
			AudioManager audio = go.AddComponent<AudioManager>();
			// Every public AudioClip field gets a sound named after the field; offscreen is an
			// array, so it is filled on the next line.
			foreach (var f in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
				f.SetValue(audio, Sound(f.Name));
			audio.offscreen = new[] { Sound("offscreen1"), Sound("offscreen2") };
			Set(manager, "_audio", audio);
			Set(manager, "_gameUp", go.AddComponent<GameUpManager>());
			Set(manager, "_aws", go.AddComponent<AWSManager>());
			Set(manager, "_zIndexManager", go.AddComponent<ZIndexManager>());
			Set(manager, "_analytics", go.AddComponent<AnalyticsManager>());
			Set(manager, "_events", go.AddComponent<EventManager>());
			LevelManager levels = go.AddComponent<LevelManager>();
			// The true flag makes the search include inactive children; First throws if there is
			// no LevelUI, and MenuCanvas always builds one.
			levels.levelUI = menu.GetComponentsInChildren<LevelUI>(true).First();
			Set(manager, "_levelManager", levels);
			Set(manager, "_replayManager", go.AddComponent<ReplayManager>());
			PowerUpManager powerUps = go.AddComponent<PowerUpManager>();
			// The power-up manager gets the same cached Blob prefab the levels use.
			powerUps.blobPrefab = BlobPrefab();
			Set(manager, "_powerUp", powerUps);
			Set(manager, "_playback", Playback(go.transform));
			Set(manager, "_timeManager", go.AddComponent<TimeManager>());
			Set(manager, "_undoManager", go.AddComponent<UndoManager>());
			go.AddComponent<WalkthroughRecorder>();
			// The developer panel is a child of the menu canvas.
			go.AddComponent<DeveloperTestLevels>().panel = Ui("DeveloperPanel", menu.transform, Vector2.zero, new Vector2(400, 400), false).gameObject;
		}

		private static Playback Playback(Transform parent)
		{
			GameObject go = New("Playback", parent);
			Playback playback = go.AddComponent<Playback>();
			playback.tutorialLine = New("TutorialLine", go.transform, false).AddComponent<LineRenderer>();
			// The same material goes to both the field and the renderer's sharedMaterial.
			playback.tutorialLineMat = playback.tutorialLine.sharedMaterial = Mat("TutorialLine");
			GameObject lineCollider = New("TutorialLineCollider", go.transform);
			// The collider sits on TransparentFX, and tutorialLayer is the mask for that same
			// layer, so the two must change together; the collider starts as a disabled trigger.
			lineCollider.layer = LayerMask.NameToLayer("TransparentFX");
			playback.tutorialLineCollider = lineCollider.AddComponent<EdgeCollider2D>();
			playback.tutorialLineCollider.isTrigger = true;
			playback.tutorialLineCollider.enabled = false;
			playback.tutorialLayer = LayerMask.GetMask("TransparentFX");
			playback.line = New("Line", go.transform, false).AddComponent<LineRenderer>();
			playback.lineMaterial = playback.line.sharedMaterial = Mat("Line");
			playback.targetPoint = WorldSprite("TargetPoint", go.transform, Vector3.zero, Vector2.one * 0.5f, Color.white);
			playback.pointOne = WorldSprite("PointOne", go.transform, Vector3.zero, Vector2.one * 0.5f, Color.white);
			playback.pointOneAnim = playback.pointOne.gameObject.AddComponent<Animator>();
			playback.pointTwo = WorldSprite("PointTwo", go.transform, Vector3.zero, Vector2.one * 0.5f, Color.white);
			playback.pointTwoAnim = playback.pointTwo.gameObject.AddComponent<Animator>();
			playback.tapDrag = New("TapDrag", go.transform).AddComponent<Animator>();
			playback.tap = New("Tap", go.transform).AddComponent<Animator>();
			// Once wired, the five visual parts are deactivated.
			foreach (Component c in new Component[] { playback.targetPoint, playback.pointOne, playback.pointTwo, playback.tapDrag, playback.tap })
				c.gameObject.SetActive(false);
			return playback;
		}

		/// <summary>
		/// panelName is the object's name. The panel joins the list only when one is passed: Poster
		/// passes none, so posters stay out of menu.panels.
		/// </summary>
		private static CanvasSwitcher Panel(string name, Transform parent, List<CanvasSwitcher> panels = null)
		{
			RectTransform rt = Ui(name, parent, null, null, false);
			CanvasSwitcher switcher = rt.gameObject.AddComponent<CanvasSwitcher>();
			switcher.panelName = name;
			panels?.Add(switcher);
			return switcher;
		}

		private static MenuParent MenuCanvas()
		{
			RectTransform root = Ui("MenuCanvas", null);
			// Drawn over each scene's own canvas, as its pop-ups and posters cover the scene.
			root.gameObject.AddComponent<Canvas>().sortingOrder = 2;
			MenuParent menu = root.gameObject.AddComponent<MenuParent>();
			var panels = new List<CanvasSwitcher>();

			// Title
			CanvasSwitcher title = Panel("Title", root, panels);
			// Set writes the screen's _parent and button fields by name.
			MenuTitle menuTitle = title.gameObject.AddComponent<MenuTitle>();
			menu.menuTitle = menuTitle;
			Set(menuTitle, "_parent", menu);
			Set(menuTitle, "_buttonPlay", GButton("Play", title.transform, new Vector2(0, 0), "", "Play"));
			GraphicButton create = GButton("Create", title.transform, new Vector2(0, -150), "", "Create");
			Set(menuTitle, "_buttonCreate", create);
			menuTitle.createButtonLock = Img("CreateLock", create.transform, Vector2.zero, new Vector2(60, 60)).gameObject;
			UiButton("Options", title.transform, new Vector2(-700, -400), "Options", menuTitle.OnOptionsClick);
			menuTitle.optionsPanel = Ui("OptionsPopup", title.transform, new Vector2(-700, -150), new Vector2(300, 400), false).gameObject;
			menuTitle.btnSoundOn = UiButton("SoundOn", menuTitle.optionsPanel.transform, new Vector2(0, 100), "Sound on", menuTitle.OnSoundClicked).gameObject;
			// Sound on and Sound off share one position, and both call OnSoundClicked.
			menuTitle.btnSoundOff = UiButton("SoundOff", menuTitle.optionsPanel.transform, new Vector2(0, 100), "Sound off", menuTitle.OnSoundClicked).gameObject;
			UiButton("Shop", menuTitle.optionsPanel.transform, new Vector2(0, 0), "Shop", menuTitle.OnShopClicked);
			UiButton("Facebook", menuTitle.optionsPanel.transform, new Vector2(0, -100), "Share", menuTitle.OnFacebookClicked);
			UiButton("ShowOptions", menuTitle.optionsPanel.transform, new Vector2(0, -200), "Options", menu.ShowOptions);
			UiButton("ShowLeaderboard", title.transform, new Vector2(0, -300), "Leaderboard", menu.ShowLeaderboard);
			// Start and stop live share one position.
			menuTitle.btnStartLive = Ui("StartLive", title.transform, new Vector2(700, -400), new Vector2(100, 100), false).gameObject;
			menuTitle.btnStopLive = Ui("StopLive", title.transform, new Vector2(700, -400), new Vector2(100, 100), false).gameObject;
			// comics is filled as comics are built: TitleAnimation first, then the five near the
			// end, so comicAnimations holds six in that order.
			var comics = new List<ComicAnimation>();
			menuTitle.titleAnimation = Comic("TitleAnimation", root, comics);

			// Level select
			CanvasSwitcher selector = Panel("LevelSelector", root, panels);
			MenuLevel menuLevel = selector.gameObject.AddComponent<MenuLevel>();
			BackButton("LevelSelectBack", menuLevel, menuLevel.OnClick);
			// One button per area comic at y 300, 150, 0 and -150, labelled Garden, House, Street
			// and Factory.
			string[] areaComics = { "GardenAnimation", "HouseAnimation", "StreetAnimation", "FactoryAnimation" };
			for (int i = 0; i < areaComics.Length; i++)
			{
				// Copying into a local gives each lambda its own row's name; capturing i would
				// read 4 at click time, past the array's end.
				string comic = areaComics[i];
				UiButton("Play" + comic, selector.transform, new Vector2(700, 300 - 150 * i), comic.Replace("Animation", ""), () => menu.OnPlayComicClick(comic));
			}
			RectTransform view = Ui("LevelScroll", selector.transform, new Vector2(0, -50), new Vector2(800, 900));
			ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
			scroll.horizontal = false;
			scroll.content = Ui("LevelContent", view, Vector2.zero, new Vector2(800, 900));
			scroll.content.anchorMin = scroll.content.anchorMax = scroll.content.pivot = new Vector2(0.5f, 1f);
			scroll.content.anchoredPosition = Vector2.zero;
			// The selector lives on the canvas root, not on the level-select panel, and scrolls
			// the content built above.
			MenuLevelSelector levelSelector = root.gameObject.AddComponent<MenuLevelSelector>();
			levelSelector.content = scroll.content;
			levelSelector.scroll = scroll;
			levelSelector.levelButtonPrefab = Prefab("LevelButton", p =>
			{
				p.AddComponent<RectTransform>().sizeDelta = new Vector2(130, 130);
				p.AddComponent<Image>().sprite = BlankSprite;
				GraphicButton button = p.AddComponent<GraphicButton>();
				button.Label = Label("Number", p.transform, "", Vector2.zero, new Vector2(100, 60));
				button.animationObject = Ui("Highlight", p.transform, Vector2.zero, new Vector2(130, 130), false).gameObject;
				// The lock image and the stars take no raycasts, so a tap on them reaches the
				// button.
				Img("Lock", p.transform, Vector2.zero, new Vector2(60, 60), Color.gray).raycastTarget = false;
				RectTransform stars = Ui("Stars", p.transform, new Vector2(0, -50), new Vector2(120, 30));
				// Three stars at x -40, 0 and 40.
				for (int i = 0; i < 3; i++) Img("Star" + (i + 1), stars, new Vector2(-40 + 40 * i, 0), new Vector2(30, 30), Color.yellow, false).raycastTarget = false;
			}).GetComponent<GraphicButton>();

			// Options
			CanvasSwitcher options = Panel("Options", root, panels);
			MenuOptions menuOptions = options.gameObject.AddComponent<MenuOptions>();
			Set(menuOptions, "_parent", menu);
			BackButton("OptionsBack", menuOptions, menuOptions.OnClick);

			// The level's HUD
			CanvasSwitcher levelPanel = Panel("LevelUI", root, panels);
			LevelUI levelUI = levelPanel.gameObject.AddComponent<LevelUI>();
			// HUD stars at x -800, -700 and -600 along the top, y 480.
			levelUI.stars = Enumerable.Range(1, 3).Select(i => Star("HudStar" + i, levelPanel.transform, new Vector2(-900 + 100 * i, 480))).ToArray();
			levelUI.timerFillBackground = Ui("TimerBackground", levelPanel.transform, new Vector2(0, 480), new Vector2(600, 40));
			// The fill is a child of its background and starts at the same 600 by 40.
			levelUI.timerFill = Ui("TimerFill", levelUI.timerFillBackground, Vector2.zero, new Vector2(600, 40));
			levelUI.powerups = Ui("Powerups", levelPanel.transform, new Vector2(700, -450), new Vector2(600, 120)).gameObject;
			// One button per consumable at x = -200 + 200i, labelled i + 1: the first sits at -200
			// and reads "1".
			levelUI.btnProduct = Defaults.iapConsumablesNames.Select((name, i) =>
			{
				GraphicButton product = GButton("Use_" + name, levelUI.powerups.transform, new Vector2(-200 + 200 * i, 0), (i + 1).ToString(), "");
				product.animationObject = Ui(name + "Highlight", product.transform, Vector2.zero, new Vector2(100, 100), false).gameObject;
				return product;
			}).ToArray();
			levelUI.levelMessage = Label("LevelMessage", levelPanel.transform, "", new Vector2(0, 300), new Vector2(900, 80));
			levelUI.imgTap = Ui("ImageTap", levelPanel.transform, new Vector2(0, 200), new Vector2(100, 100), false).gameObject;
			levelUI.imgDrag = Ui("ImageDrag", levelPanel.transform, new Vector2(0, 200), new Vector2(100, 100), false).gameObject;
			// Manager.LevelManager is read when the button is clicked, not when it is built, which
			// matters because the Manager is made after this canvas.
			UiButton("PauseButton", levelPanel.transform, new Vector2(850, 480), "Pause", () => Manager.LevelManager.OnPauseClick());
			UiButton("RetryButton", levelPanel.transform, new Vector2(580, 480), "Retry", () => Manager.LevelManager.OnRetryClick());

			// Leaderboard
			CanvasSwitcher leaderboard = Panel("Leaderboard", root, panels);
			MenuLeaderboard menuLeaderboard = leaderboard.gameObject.AddComponent<MenuLeaderboard>();
			Set(menuLeaderboard, "_parent", menu);
			BackButton("LeaderboardBack", menuLeaderboard, menuLeaderboard.OnClick);

			// Store
			CanvasSwitcher store = Panel("Store", root, panels);
			StoreUI storeUI = store.gameObject.AddComponent<StoreUI>();
			menu.store = storeUI;
			storeUI.itemPanels = new List<StorePanelUI>();
			storeUI.selectedCovers = new List<GameObject>();
			storeUI.btnItems = new List<GraphicButton>();
			// Tab, cover and panel for each consumable; tab i sits at x = -600 + 300i (-600, -300,
			// 0), and the special tab at 300.
			for (int i = 0; i < Defaults.iapConsumablesNames.Count; i++)
			{
				string name = Defaults.iapConsumablesNames[i];
				storeUI.itemPanels.Add(StorePanel("Store_" + name, store.transform, false));
				storeUI.selectedCovers.Add(Ui("Cover_" + name, store.transform, new Vector2(-600 + 300 * i, 400), new Vector2(250, 100), false).gameObject);
				storeUI.btnItems.Add(GButton("Tab_" + name, store.transform, new Vector2(-600 + 300 * i, 400), (i + 1).ToString(), name));
			}
			storeUI.specialPanel = StorePanel("Store_Special", store.transform, true);
			storeUI.specialButton = GButton("Tab_Special", store.transform, new Vector2(300, 400), "special", "Unlock all");
			storeUI.specialCover = Ui("Cover_Special", store.transform, new Vector2(300, 400), new Vector2(250, 100), false).gameObject;
			storeUI.restoreButton = UiButton("Restore", store.transform, new Vector2(600, -400), "Restore", storeUI.OnRestoreClicked).gameObject;
			storeUI.btnExit = GButton("StoreExit", store.transform, new Vector2(-800, 450), "", "Exit");

			// Six panels, in order: Title, LevelSelector, Options, LevelUI, Leaderboard and Store.
			menu.panels = panels.ToArray();

			// Posters
			Posters posters = New("Posters", root).AddComponent<Posters>();
			menu.posters = posters;
			// The posters list holds GO Success, GO Failure and then Pause.
			posters.posters = new List<CanvasSwitcher> { Poster("GO Success", root), Poster("GO Failure", root) };
			CanvasSwitcher pause = Poster("Pause", root);
			posters.posters.Add(pause);
			PauseMenuPanel pauseMenu = pause.gameObject.AddComponent<PauseMenuPanel>();
			pauseMenu.btnStartLive = Ui("PauseStartLive", pause.transform, new Vector2(300, -300), new Vector2(100, 100), false).gameObject;
			pauseMenu.btnStopLive = Ui("PauseStopLive", pause.transform, new Vector2(300, -300), new Vector2(100, 100), false).gameObject;
			pauseMenu.nextButton = GButton("Resume", pause.transform, new Vector2(-150, -200), "", "Resume");
			pauseMenu.menuButton = GButton("PauseMenu", pause.transform, new Vector2(150, -200), "", "Menu");
			// Pause stars at x -100, 0 and 100.
			pauseMenu.stars = Enumerable.Range(1, 3).Select(i => Img("PauseStar" + i, pause.transform, new Vector2(-200 + 100 * i, 100), new Vector2(80, 80), Color.yellow, false).gameObject).ToArray();
			pauseMenu.levelNumberGraphic = Ui("PauseLevelNumber", pause.transform, new Vector2(0, 250), new Vector2(200, 80)).gameObject;
			pauseMenu.txtLevelNumber = Label("PauseLevelText", pauseMenu.levelNumberGraphic.transform, "");

			// Game over card, shown over the posters
			RectTransform gameOver = Ui("GameOver", root, Vector2.zero, new Vector2(900, 700), false);
			GameOverPanel gameOverPanel = gameOver.gameObject.AddComponent<GameOverPanel>();
			menu.gameOverPanel = gameOverPanel;
			gameOverPanel.stars = Enumerable.Range(1, 3).Select(i => Img("GameOverStar" + i, gameOver, new Vector2(-200 + 100 * i, 200), new Vector2(80, 80), Color.yellow, false).gameObject).ToArray();
			// Five remaining-blob images at x -200 to 200 in steps of 100.
			gameOverPanel.remainingBlobs = Enumerable.Range(1, 5).Select(i => Img("RemainingBlob" + i, gameOver, new Vector2(-300 + 100 * i, 50), new Vector2(60, 60))).ToArray();
			gameOverPanel.txtLevelNumber = Label("GameOverLevel", gameOver, "", new Vector2(0, 300));
			gameOverPanel.btnNext = GButton("Next", gameOver, new Vector2(250, -200), "", "Next");
			gameOverPanel.btnRetry = GButton("TryAgain", gameOver, new Vector2(0, -200), "", "Retry");
			gameOverPanel.btnMenu = GButton("GameOverMenu", gameOver, new Vector2(-250, -200), "", "Menu");
			gameOverPanel.btnReplay = GButton("Replay", gameOver, new Vector2(0, -320), "", "Replay");

			// Pop-ups and overlays
			menu.ratingPanel = Img("Rating", root, Vector2.zero, new Vector2(1400, 400), Color.white, false).gameObject.AddComponent<RatingWindow>();
			// Rating buttons at x -500, -250, 0, 250 and 500; each lambda passes its own rating, 1
			// to 5, and the buttons' Images are kept.
			menu.ratingPanel.ratingButtonImages = Enumerable.Range(1, 5).Select(i =>
			{
				int rating = i;
				return UiButton("Rate" + i, menu.ratingPanel.transform, new Vector2(-750 + 250 * i, 50), i.ToString(), () => menu.ratingPanel.OnRatingClick(rating)).GetComponent<Image>();
			}).ToArray();
			menu.ratingPanel.selectedColor = Color.yellow;
			menu.ratingPanel.fadedColor = Color.gray;
			UiButton("SubmitRating", menu.ratingPanel.transform, new Vector2(0, -120), "Submit", menu.ratingPanel.OnSubmitClick);
			menu.crapfixPanel = Img("WalkthroughRefund", root, Vector2.zero, new Vector2(800, 300), Color.white, false).gameObject;
			UiButton("RefundOk", menu.crapfixPanel.transform, new Vector2(0, -80), "OK", menu.OnHideCrapFixClick);
			menu.loginError = Img("LoginError", root, Vector2.zero, new Vector2(800, 300), Color.white, false).gameObject;
			UiButton("LoginErrorOk", menu.loginError.transform, new Vector2(0, -80), "OK", menu.OnHideLoginError);
			menu.creatorPrompt = Img("CreatorPrompt", root, Vector2.zero, new Vector2(800, 300), Color.white, false).gameObject;
			UiButton("CreatorPromptOk", menu.creatorPrompt.transform, new Vector2(0, -80), "OK", () => menu.ShowLevelCreatorPrompt(false));
			// The five other comics are added after the title comic.
			foreach (string name in new[] { "LevelOneAnimation", "GardenAnimation", "HouseAnimation", "StreetAnimation", "FactoryAnimation" })
				Comic(name, root, comics);
			menu.comicAnimations = comics.ToArray();
			menu.inputDelegatePanel = New("InputDelegate", root).AddComponent<InputDelegate>();
			// A full-screen black with zero alpha; it takes no raycasts, so it never blocks taps.
			menu.fadeImage = Img("Fade", root, null, null, new Color(0f, 0f, 0f, 0f));
			menu.fadeImage.raycastTarget = false;
			// The test image is built only when GAME_TEST_TOOLS is 1 at build time.
			if (TestTools)
			{
				Image image = Img("TestImage", root, new Vector2(750, 200), new Vector2(170, 300));
				image.raycastTarget = false;
				image.gameObject.AddComponent<TestImage>().testImage = image;
			}
			return menu;
		}

		/// <summary>A screen's back button, wired to the screen's OnClick(Button) as its _buttonBack.</summary>
		private static void BackButton(string name, MonoBehaviour screen, System.Action<Button> onClick)
		{
			// No callback is passed here; the listener added next hands over the button itself,
			// which exists only once UiButton returns.
			Button back = UiButton(name, screen.transform, new Vector2(-800, 450), "Back", null);
			back.onClick.AddListener(() => onClick(back));
			// Each screen's back button is written to its _buttonBack field.
			Set(screen, "_buttonBack", back);
		}

		private static StorePanelUI StorePanel(string name, Transform parent, bool special)
		{
			// A 900 by 500 panel for each store item.
			RectTransform rt = Ui(name, parent, Vector2.zero, new Vector2(900, 500), false);
			StorePanelUI panel = rt.gameObject.AddComponent<StorePanelUI>();
			panel.isSpecial = special;
			panel.txtOwned = Label(name + "Owned", rt, "", new Vector2(0, 100));
			panel.btnBuy = GButton<StoreButton>(name + "Buy", rt, new Vector2(0, -100), "", "Buy");
			// The cast reaches StoreButton's labels; it holds because btnBuy was made by
			// GButton<StoreButton>.
			var storeButton = (StoreButton)panel.btnBuy;
			// The amount label starts at Defaults.StartingIAPAmount.
			storeButton.amtLabel = Label(name + "Amount", storeButton.transform, Defaults.StartingIAPAmount.ToString(), new Vector2(-80, 0), new Vector2(80, 60));
			storeButton.costLabel = Label(name + "Cost", storeButton.transform, "", new Vector2(80, 0), new Vector2(80, 60));
			return panel;
		}

		private static CanvasSwitcher Poster(string name, Transform parent)
		{
			CanvasSwitcher poster = Panel(name, parent);
			// Full-size paper that takes no raycasts.
			Img(name + "Paper", poster.transform, null, null, Color.white).raycastTarget = false;
			RectTransform page = Ui(name + "Curl", poster.transform, Vector2.zero, new Vector2(10, 10));
			CurlEffect curl = page.gameObject.AddComponent<CurlEffect>();
			// The back page is 1536 by 2048; the mask and gradient start at 10 by 10.
			curl.Back = Ui(name + "Back", page, Vector2.zero, new Vector2(1536, 2048));
			curl.Mask = Ui(name + "Mask", page, Vector2.zero, new Vector2(10, 10));
			curl.GradOutter = Ui(name + "Gradient", page, Vector2.zero, new Vector2(10, 10));
			// The curl measures against the poster's own RectTransform.
			curl.relativeTo = (RectTransform)poster.transform;
			// The curl effect is the poster's animator.
			poster.animator = curl;
			return poster;
		}

		private static ComicAnimation Comic(string name, Transform parent, List<ComicAnimation> comics)
		{
			GameObject go = New(name, parent);
			go.AddComponent<RectTransform>();
			ComicAnimation comic = go.AddComponent<ComicAnimation>();
			comic.comic = Ui(name + "Strip", go.transform, null, null, false).gameObject;
			// Three full-size white pages under the strip.
			comic.pages = Enumerable.Range(1, 3).Select(i => Img(name + "Page" + i, comic.comic.transform, null, null, Color.white, false).gameObject).ToArray();
			// Adding here is how MenuCanvas gathers comics into one list.
			comics.Add(comic);
			return comic;
		}
	}
}
