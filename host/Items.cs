// The items' prefabs, built in code as the game's prefabs would hold them, with placeholder art:
// what each item's code looks up on its object, its children, tags, layers, animator states and
// their events. The creator's palette places them and LevelSerializer loads them by name.
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Groups;
using Assets.Scripts.Items;
using Assets.Scripts.Items.Obstacles;
using Assets.Scripts.Items.Portals;
using Assets.Scripts.Misc;
using Assets.Scripts.Splats;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The palette's entries in order; the items after the first five open with Level_002.</summary>
		internal static readonly string[] Palette =
		{
			"Rope", "Blob", "Goal", "Wall", "Star", "Trampoline", "Fan", "Blender", "Portal", "PipePortal", "Spike", "Saw", "Path",
			"PaintGun", "Pipe", "SprayPaint", "Razor", "Balloons", "Lever", "Seesaw", "Conveyor"
		};

		/// <summary>Each creator prefab by the name LevelSerializer loads it under, the item editors' swaps included.</summary>
		private static (string name, System.Func<GameObject> make)[] CreatorPrefabs() => new (string, System.Func<GameObject>)[]
		{
			("Rope", () => Prefab("Rope", RopePrefab)), ("Blob", BlobPrefab), ("Wall", () => Prefab("Wall", p => Track(p, GroupType.Wall, "WallLine", "Obstacle", "Wall"))),
			("Goal", () => Prefab("Goal", GoalPrefab)), ("Star", () => Prefab("Star", StarPrefab)), ("Area", () => Prefab("Area", AreaPrefab)),
			("Trampoline", () => Prefab("Trampoline", TrampolinePrefab)), ("Fan", () => Prefab("Fan", FanPrefab)),
			("Blender", () => Prefab("Blender", BlenderPrefab)), ("Portal", () => Prefab("Portal", p => PortalPair<Portal>(p))),
			("PipePortal", () => Prefab("PipePortal", p => PortalPair<PipePortal>(p))),
			("Spike", () => Prefab("Spike", p => SpikePrefab(p, 4, 0f))), ("SpikeTriggered", () => Prefab("SpikeTriggered", p => SpikePrefab(p, 4, 0.25f))),
			("Spike2", () => Prefab("Spike2", p => SpikePrefab(p, 2, 0f))), ("Spike2Triggered", () => Prefab("Spike2Triggered", p => SpikePrefab(p, 2, 0.25f))),
			("Saw", () => Prefab("Saw", p => SawPrefab(p, 0f))), ("SawTriggered", () => Prefab("SawTriggered", p => SawPrefab(p, 1f))),
			("Path", () => Prefab("Path", p => Track(p, GroupType.Path, "PathLine", "Path", null))),
			("PaintGun", () => Prefab("PaintGun", p => PaintGunPrefab(p, 1))), ("PaintGun2", () => Prefab("PaintGun2", p => PaintGunPrefab(p, 2))),
			("PaintGun3", () => Prefab("PaintGun3", p => PaintGunPrefab(p, 3))), ("Pipe", () => Prefab("Pipe", PipePrefab)),
			("SprayPaint", () => Prefab("SprayPaint", SprayPaintPrefab)), ("Razor", () => Prefab("Razor", RazorPrefab)),
			("Balloons", () => Prefab("Balloons", BalloonsPrefab)), ("Lever", () => Prefab("Lever", LeverPrefab)),
			("Seesaw", () => Prefab("Seesaw", SeesawPrefab)), ("Conveyor", () => Prefab("Conveyor", ConveyorPrefab))
		};

		private static GameObject CreatorPrefab(string name) => Resources.Load<GameObject>(LevelCreator.LevelSerializer.PrefabFolder + name);

		// ---- parts ----

		private static GameObject Part(string name, Transform parent, Vector2 at, Vector2 size, Color? color = null)
		{
			GameObject go = WorldSprite(name, parent, at, size, color ?? Color.white).gameObject;
			go.transform.localPosition = at;
			return go;
		}

		private static T Box<T>(GameObject go, string layer, string tag = null, bool trigger = false) where T : Collider2D
		{
			T collider = OnLayer(go.AddComponent<T>(), layer, tag);
			collider.isTrigger = trigger;
			return collider;
		}

		private static Animator Animated(GameObject go, string name, params (string state, float length, bool loop, AnimationEvent[] events)[] states)
		{
			Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController { name = name };
			foreach (var (state, length, loop, events) in states)
				animator.runtimeAnimatorController.AddState(state, length, loop, null, events);
			return animator;
		}

		private static AnimationEvent Event(string function, float time, int value = 0) =>
			new AnimationEvent { functionName = function, time = time, intParameter = value };

		private static (string, float, bool, AnimationEvent[]) State(string state, float length, params AnimationEvent[] events) => (state, length, false, events);

		private static (string, float, bool, AnimationEvent[]) Loop(string state, float length) => (state, length, true, new AnimationEvent[0]);

		private static ParticleSystem Stream(string name, Transform parent, Vector2 at, float angle, string tag, float speed, float lifetime)
		{
			GameObject go = New(name, parent);
			go.transform.localPosition = at;
			go.transform.localEulerAngles = new Vector3(0f, 0f, angle);
			if (tag != null) go.tag = tag;
			ParticleSystem stream = go.AddComponent<ParticleSystem>();
			stream.playOnAwake = false;
			stream.startSpeed = speed;
			stream.startLifetime = lifetime;
			stream.collides = tag != null;
			return stream;
		}

		/// <summary>A track of two anchors (a rope, wall, path or conveyor): its line segments on the layer and tag given.</summary>
		private static void Track(GameObject track, GroupType type, string line, string layer, string tag)
		{
			BaseGroup group = track.GetComponent<BaseGroup>() ?? track.AddComponent<BaseGroup>();
			group.groupType = type;
			group.lineType = LineTypes.Straight;
			group.contentParent = New("Content", track.transform).transform;
			group.linePrefab = Prefab(line, l =>
			{
				LineRenderer renderer = l.AddComponent<LineRenderer>();
				renderer.sharedMaterial = Mat(line);
				Box<EdgeCollider2D>(l, layer, tag, type == GroupType.Path);
			});
			foreach (float x in new[] { -2f, 2f })
			{
				GameObject anchor = New("Anchor", track.transform);
				anchor.transform.localPosition = new Vector3(x, 0f, 0f);
				anchor.AddComponent<SpriteRenderer>().sprite = BlankSprite;
				group.anchors.Add(anchor.AddComponent<BaseAnchor>());
			}
		}

		// ---- items ----

		private static void TrampolinePrefab(GameObject item)
		{
			item.transform.localScale = new Vector3(2f, 0.4f, 1f);
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Box<BoxCollider2D>(item, "Obstacle");
			Trampoline trampoline = item.AddComponent<Trampoline>();
			trampoline.bounceFactor = 1f;
			trampoline.anim = Animated(item, "Trampoline", State("Trampoline_Bounce_Up", 0.3f), State("Trampoline_Bounce_Down", 0.3f));
		}

		/// <summary>A fan blowing along its right, over the region beside it.</summary>
		private static void FanPrefab(GameObject item)
		{
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Box<BoxCollider2D>(item, "Obstacle");
			Fan fan = item.AddComponent<Fan>();
			Set(fan, "_animator", Animated(item, "Fan", Loop("Fan_Spin", 0.5f)));
			GameObject region = New("Region", item.transform);
			region.transform.localPosition = new Vector3(2.5f, 0f, 0f);
			Box<BoxCollider2D>(region, "InfluenceRegion", null, true).size = new Vector2(4f, 2f);
			fan.influenceRegion = region.AddComponent<Influence>();
		}

		/// <summary>
		/// A blender: its mouth (the trigger on the root) swallows blobs coming from the left, which
		/// its back and bottom hold, its sides keep blobs out while it blends, and its animators play the blend and the drain, whose
		/// frame events go on to the blender.
		/// </summary>
		private static void BlenderPrefab(GameObject item)
		{
			item.tag = "Blender";
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			item.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			Blender blender = item.AddComponent<Blender>();
			blender.entranceTrigger = Box<BoxCollider2D>(item, "Obstacle", null, true);
			blender.entranceTrigger.size = new Vector2(1.4f, 1f);
			blender.blobPrefab = BlobPrefab();
			GameObject sides = New("Sides", item.transform);
			blender.outsideCollider = Box<BoxCollider2D>(sides, "Obstacle");
			((BoxCollider2D)blender.outsideCollider).size = new Vector2(0.8f, 0.8f);
			foreach (var (name, at, size) in new[] { ("Back", new Vector2(0.45f, 0f), new Vector2(0.1f, 1f)), ("Bottom", new Vector2(0f, -0.45f), new Vector2(1f, 0.1f)) })
			{
				GameObject wall = New(name, item.transform);
				wall.transform.localPosition = at;
				Box<BoxCollider2D>(wall, "Obstacle").size = size;
			}
			AnimationEvent done(float at) => Event("AnimationComplete", at);
			GameObject a = Part("BlendColorA", item.transform, new Vector2(-0.2f, 0f), Vector2.one * 0.4f);
			a.AddComponent<AnimationEvents>();
			blender.blendColorA = Animated(a, "BlendA", State("BlendAIntro", 0.5f, done(0.49f)), Loop("BlendALoop", 0.5f));
			GameObject b = Part("BlendColorB", item.transform, new Vector2(0.2f, 0f), Vector2.one * 0.4f);
			blender.blendColorB = Animated(b, "BlendB", State("BlendBIntro", 0.5f), Loop("BlendBLoop", 0.5f));
			GameObject mix = Part("FinalBlend", item.transform, Vector2.zero, Vector2.one * 0.6f);
			mix.AddComponent<AnimationEvents>();
			blender.finalBlend = Animated(mix, "FinalBlend", State("BlendMixingIntro", 0.5f, done(0.49f)), Loop("BlendMixingLoop", 0.5f), State("BlendMixingEnd", 0.5f, done(0.49f)));
			GameObject drain = Part("Drain", item.transform, new Vector2(0f, -0.6f), Vector2.one * 0.4f);
			drain.AddComponent<BlenderDrain>();
			// A blob grows over frames 0 to 3 of the drain and, as the last one, 4 to 6.
			AnimationEvent[] Frames(int from, int to) => Enumerable.Range(from, to - from + 1).Select(f => Event("SetDrainFrame", (f - from) * 0.2f, f)).ToArray();
			blender.drain = Animated(drain, "Drain", State("BlenderDrainStart", 0.2f), State("BlenderDrainBlob", 0.8f, Frames(0, 3)), State("BlenderDrainLastBlob", 0.8f, Frames(4, 6)));
			foreach (GameObject part in new[] { a, b, mix, drain }) part.SetActive(false);
			blender.spawnPoint = New("SpawnPoint", item.transform).transform;
			blender.spawnPoint.localPosition = new Vector3(0f, -1.2f, 0f);
			GameObject buttons = New("Buttons", item.transform);
			blender.toggleButtons = buttons.AddComponent<ToggleButtonGroup>();
			for (int i = 1; i <= 3; i++)
			{
				ToggleButton button = Part("Button" + i, buttons.transform, new Vector2(-0.6f + 0.3f * i, 0.6f), Vector2.one * 0.2f).AddComponent<ToggleButton>();
				button.orderInGroup = i;
				button.buttonOnSprite = Part("On", button.transform, Vector2.zero, Vector2.one, Color.green).GetComponent<SpriteRenderer>();
				button.buttonOffSprite = Part("Off", button.transform, Vector2.zero, Vector2.one, Color.gray).GetComponent<SpriteRenderer>();
			}
			blender.holdingBlobPositions = New("BlobPositions", item.transform).transform;
		}

		/// <summary>Two portals that lead to each other: a blob entering one leaves the other, three units above it.</summary>
		private static void PortalPair<T>(GameObject item) where T : BasePortal
		{
			T[] portals = new[] { Vector2.zero, new Vector2(0f, 3f) }.Select((at, i) =>
			{
				GameObject go = Part(typeof(T).Name + (i + 1), item.transform, at, Vector2.one);
				T portal = go.AddComponent<T>();
				portal._collider = Box<CircleCollider2D>(go, "Default", null, true);
				portal._blocker = portal._collider;
				portal._mask = go;
				return portal;
			}).ToArray();
			portals[0]._destination = portals[1];
			portals[1]._destination = portals[0];
			if (portals[1] is PipePortal exit) exit.exitSpeed = 6f;
		}

		/// <summary>
		/// A spinning blade of two or four arms from the hub; a triggered one turns a quarter each
		/// shot. Each arm is three units long at 0.4 scale, its last third the tip that a hit
		/// stains apart from the blade.
		/// </summary>
		private static void SpikePrefab(GameObject item, int blades, float rotationPerFire)
		{
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Spike spike = item.AddComponent<Spike>();
			spike.rotationPerFire = rotationPerFire;
			spike.rotationParent = New("Blades", item.transform).transform;
			for (int i = 0; i < blades; i++)
			{
				GameObject blade = New("Blade" + (i + 1), spike.rotationParent);
				blade.transform.localEulerAngles = new Vector3(0f, 0f, 360f / blades * i);
				blade.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
				Part("Arm", blade.transform, new Vector2(1.5f, 0f), new Vector2(3f, 0.75f));
				BoxCollider2D box = Box<BoxCollider2D>(blade, "DeathObstacle", "DeathObstacle");
				box.size = new Vector2(3f, 0.75f);
				box.offset = new Vector2(1.5f, 0f);
				SpikeSplats splats = blade.AddComponent<SpikeSplats>();
				splats.bladeSplat = Part("BladeSplat", blade.transform, new Vector2(1f, 0f), new Vector2(2f, 0.75f)).GetComponent<SpriteRenderer>();
				splats.tipSplat = Part("TipSplat", blade.transform, new Vector2(2.5f, 0f), new Vector2(1f, 0.75f)).GetComponent<SpriteRenderer>();
				splats.bladeSplat.gameObject.SetActive(false);
				splats.tipSplat.gameObject.SetActive(false);
			}
		}

		/// <summary>A saw blade that runs along the path it is set on.</summary>
		private static void SawPrefab(GameObject item, float rotationPerFire)
		{
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Saw saw = item.AddComponent<Saw>();
			saw.rotationPerFire = rotationPerFire;
			saw.rotationParent = New("Blade", item.transform).transform;
			Box<CircleCollider2D>(saw.rotationParent.gameObject, "DeathObstacle", "DeathObstacle").radius = 0.6f;
		}

		/// <summary>A paint gun with one to three hoppers that fires along its right from the muzzle.</summary>
		private static void PaintGunPrefab(GameObject item, int hoppers)
		{
			item.transform.localScale = new Vector3(1.5f, 1f, 1f);
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Box<BoxCollider2D>(item, "Obstacle", "PaintGun");
			PaintGun gun = item.AddComponent<PaintGun>();
			gun.hopperCount = hoppers;
			gun.muzzle = New("Muzzle", item.transform).transform;
			gun.muzzle.localPosition = new Vector3(1.2f, 0f, 0f);
			for (int i = 0; i < hoppers; i++) Part("Hopper" + (i + 1), item.transform, new Vector2(-0.3f + 0.3f * i, 0.6f), Vector2.one * 0.25f);
		}

		/// <summary>A pipe whose water stream runs along its right.</summary>
		private static void PipePrefab(GameObject item)
		{
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Box<BoxCollider2D>(item, "UI", null, true);
			Pipe pipe = item.AddComponent<Pipe>();
			pipe.emission = Stream("Water", item.transform, new Vector2(0.5f, 0f), 0f, "Water", 5f, 1f);
		}

		/// <summary>Three spray cans side by side, each spraying its colour of acid upward.</summary>
		private static void SprayPaintPrefab(GameObject item)
		{
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Box<BoxCollider2D>(item, "UI", null, true).size = new Vector2(2f, 1f);
			DeathSprayCans cans = item.AddComponent<DeathSprayCans>();
			cans.cans = Enumerable.Range(0, 3).Select(i => Stream("Can" + (i + 1), item.transform, new Vector2(-0.6f + 0.6f * i, 0.5f), 90f, "Acid", 3f, 1f)).ToArray();
			cans.sprayColor1 = BlobColor.Red;
			cans.sprayColor2 = BlobColor.Blue;
			cans.sprayColor3 = BlobColor.Yellow;
		}

		private static void RazorPrefab(GameObject item)
		{
			item.transform.localScale = new Vector3(0.3f, 2f, 1f);
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Box<BoxCollider2D>(item, "Default", null, true);
			item.AddComponent<Razor>().walls = new BaseGroup[0];
		}

		/// <summary>A sponge on the death layer that takes a blob without a splat, with the fill that shows its colour.</summary>
		private static Sponge SpongePart(Transform parent, Vector2 at)
		{
			GameObject go = Part("Sponge", parent, at, new Vector2(1f, 0.6f), Color.yellow);
			Box<BoxCollider2D>(go, "DeathObstacle", "Sponge");
			GameObject fill = Part("Fill", go.transform, Vector2.zero, Vector2.one);
			fill.GetComponent<SpriteRenderer>().sharedMaterial = Mat("SpongeFill");
			Sponge sponge = go.AddComponent<Sponge>();
			Set(sponge, "_fillRenderer", fill.GetComponent<SpriteRenderer>());
			return sponge;
		}

		/// <summary>Three balloons on strings above a sponge, all hanging on a hover body.</summary>
		private static void BalloonsPrefab(GameObject item)
		{
			Rigidbody2D body = item.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.isKinematic = true;
			Box<BoxCollider2D>(item, "UI", null, true).size = new Vector2(3f, 4f);
			BalloonGroup group = item.AddComponent<BalloonGroup>();
			group.hoverBody = body;
			Transform hover = New("Hover", item.transform).transform;
			Set(group, "_hoverParent", hover);
			Sponge sponge = SpongePart(hover, new Vector2(0f, -1.5f));
			sponge.parentBody = group;
			Set(group, "_spongeTrigger", sponge);
			group.balloons = Enumerable.Range(0, 3).Select(i =>
			{
				GameObject go = Part("Balloon" + (i + 1), hover, new Vector2(-1f + i, 1f), new Vector2(0.8f, 1f));
				go.AddComponent<LineRenderer>().sharedMaterial = Mat("String");
				Balloon balloon = go.AddComponent<Balloon>();
				balloon.balloonCollider = Box<CircleCollider2D>(go, "Balloons");
				balloon.balloonBase = go.transform;
				balloon.attachedSponge = sponge.transform;
				balloon.parentBody = group;
				balloon.CurrentColor = BlobColor.White;
				return balloon;
			}).ToArray();
		}

		/// <summary>A lever worked by the sponge on its arm; its animation's events splash and reset it.</summary>
		private static void LeverPrefab(GameObject item)
		{
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			Box<BoxCollider2D>(item, "Obstacle").size = new Vector2(0.4f, 1f);
			Lever lever = item.AddComponent<Lever>();
			Set(lever, "_animator", Animated(item, "Lever",
				State("Lever_Activate_Left", 1f, Event("AnimEventActivated", 0.2f), Event("AnimEventSplashForwards", 0.5f), Event("AnimEventFinalSplash", 0.8f)),
				State("Lever_Reset_Left", 0.5f, Event("AnimEventResetting", 0f), Event("AnimEventStandby", 0.45f))));
			Set(lever, "_spongeTrigger", SpongePart(item.transform, new Vector2(0f, 1f)));
			Set(lever, "_spongeParticles", Stream("SpongeSplash", item.transform, new Vector2(0f, 1f), 90f, null, 2f, 0.5f));
			Set(lever, "_splashParticlesForwards", Stream("SplashForwards", item.transform, new Vector2(0f, 1f), 0f, null, 2f, 0.5f));
			Set(lever, "_splashParticlesBackwards", Stream("SplashBackwards", item.transform, new Vector2(0f, 1f), 180f, null, 2f, 0.5f));
		}

		/// <summary>A seesaw with a blob sitting on its far end; a hit on the sponge at its near end launches the blob.</summary>
		private static void SeesawPrefab(GameObject item)
		{
			item.AddComponent<SpriteRenderer>().sprite = BlankSprite;
			item.transform.localScale = Vector3.one;
			Seesaw seesaw = item.AddComponent<Seesaw>();
			GameObject plank = Part("Plank", item.transform, Vector2.zero, new Vector2(3f, 0.2f));
			seesaw.leverCollider = Box<BoxCollider2D>(plank, "Obstacle");
			Set(seesaw, "_animator", Animated(item, "Seesaw",
				State("Seesaw-activate", 0.6f, Event("AnimEventActivated", 0.3f)), State("Seesaw-standby", 0.5f, Event("AnimEventStandby", 0.45f))));
			Set(seesaw, "_spongeTrigger", SpongePart(item.transform, new Vector2(-1.2f, 0.4f)));
			Transform attach = New("AttachPoint", item.transform).transform;
			attach.localPosition = new Vector3(1.2f, 0.6f, 0f);
			Set(seesaw, "_attachPoint", attach);
			GameObject blob = Object.Instantiate(BlobPrefab(), attach);
			blob.name = "SeesawBlob";
			Set(seesaw, "_attachedBlob", blob);
		}

		/// <summary>A conveyor belt between two anchors that carries the blobs landing on it to an end and flings them off.</summary>
		private static void ConveyorPrefab(GameObject item)
		{
			Conveyor conveyor = item.AddComponent<Conveyor>();
			Track(item, GroupType.Wall, "ConveyorLine", "Obstacle", "Conveyor");
			conveyor.lineType = LineTypes.Conveyor;
			conveyor.speed = 2f;
			conveyor.direction = Direction.Right;
			conveyor.conveyorRopePrefab = Prefab("ConveyorBelt", belt =>
			{
				belt.AddComponent<LineRenderer>().sharedMaterial = Mat("ConveyorBelt");
				Box<EdgeCollider2D>(belt, "Obstacle", "Conveyor");
			});
			conveyor.conveyorPillarPrefab = Prefab("ConveyorPillar", pillar => pillar.AddComponent<SpriteRenderer>().sprite = BlankSprite);
		}
	}
}
