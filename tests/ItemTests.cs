/*
 * Tests each item in the level creator's palette by building a level around it and test-playing
 * it. The constructor sets a player id in GAME_FACEBOOK_ID, wins level one through GameTests,
 * backs out to the creator and starts a new level, so every test begins in an empty editor. Place
 * scrolls the palette and drags an entry in, TestAndFire adds the rope and blob, taps Test and
 * fires through GameTests.Fire, and Within polls frames until the expected effect appears. The
 * editor tests check their settings twice, with CreatorTests.TestAndEdit between the passes, to
 * show that a test-play and return keeps them.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using Assets.Scripts.Groups;
using Assets.Scripts.Items;
using Assets.Scripts.Items.Obstacles;
using Assets.Scripts.Splats;
using Host;
using LevelCreator;
using UnityEngine;
using Xunit;

/// <summary>
/// The items of the creator's palette, each placed by a player who has won the first level (which
/// opens them), then test-played: a blob on a rope is fired at the item, and the item does its part.
/// </summary>
public class ItemTests : IDisposable
{
	/// <summary>
	/// Each test instance gets its own folder, so a win or a published level stays within one test.
	/// </summary>
	private readonly string _data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

	public ItemTests()
	{
		// The id is set before the host starts, and Dispose clears it so the next test starts
		// without one.
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", "player-1");
		GameHost.Start(_data);
		// Winning level one opens the items; GameOverMenu then leads to the level selector and
		// LevelSelectBack back to the title, where the creator is opened.
		GameTests.WinLevelOne();
		GameHost.Tap("GameOverMenu");
		GameHost.Wait(4f);
		GameHost.Tap("LevelSelectBack");
		GameHost.Wait(1f);
		CreatorTests.OpenCreator("alice");
		GameHost.Tap("NewLevel");
		GameHost.Wait(3f);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", null);
		// Signing out here, together with clearing the variable, leaves the next test without an
		// account.
		Facebook.Unity.FB.LogOut();
		Assert.Empty(Debug.exceptions);
		Directory.Delete(_data, true);
	}

	/// <summary>Scrolls the palette to the item's entry and drags it into the level.</summary>
	internal static void Place(string item, Vector2 at)
	{
		string entry = "Drag" + item;
		// An entry above screen y 100 gets upward drags of 400 pixels, at most 20, and one below
		// 1000 gets downward drags; an entry already between the two is not scrolled at all.
		for (int i = 0; i < 20 && GameHost.ScreenPointOf(entry).y < 100; i++)
			GameHost.Drag(new Vector2(120, 200), new Vector2(120, 600), 0.3f);
		for (int i = 0; i < 20 && GameHost.ScreenPointOf(entry).y > 1000; i++)
			GameHost.Drag(new Vector2(120, 600), new Vector2(120, 200), 0.3f);
		// The entry is dragged from the palette to the level point given.
		CreatorTests.DragInto(entry, at);
		GameHost.Wait(1f);
	}

	/// <summary>
	/// Puts a blob on a rope (after the items, as dragging an item in sweeps it over the level),
	/// test-plays the level and fires the blob with the pull given, from the rope's right end.
	/// </summary>
	private static BaseBlob TestAndFire(Vector2 pull, bool secondBlob = false)
	{
		Place("Rope", Scenes.Level1.RopeCentre);
		Place("Blob", Scenes.Level1.BlobStart);
		// The optional second blob lets tests with two shots fire again after the first.
		if (secondBlob) Place("Blob", Scenes.Level1.SecondBlobStart);
		GameHost.Tap("Test");
		GameHost.Wait(3f);
		// Returned so callers can follow this same blob as it moves, splits or dies.
		BaseBlob blob = GameHost.Find("Blob").GetComponent<BaseBlob>();
		GameTests.Fire("Blob", pull);
		return blob;
	}

	/// <summary>Runs frames until the condition holds, at most three seconds of them.</summary>
	private static bool Within(Func<bool> condition)
	{
		// 180 frames is three seconds at 60 frames a second.
		for (int i = 0; i < 180; i++)
		{
			if (condition()) return true;
			EngineHost.Frame();
		}
		// Checked once more after the last frame, so a condition that becomes true on frame 180
		// still counts.
		return condition();
	}

	/// <summary>
	/// Level one's two shots: WallPull reaches the right-hand wall, and GoalPull is the shot that
	/// wins the first level.
	/// </summary>
	private static Vector2 WallPull => Scenes.Level1.WallPull;
	private static Vector2 GoalPull => Scenes.Level1.GoalPull;

	[Fact]
	public void ATrampolineBouncesABlobBackUp()
	{
		Place("Trampoline", new Vector2(-0.5f, -3.25f));
		BaseBlob blob = TestAndFire(GoalPull);
		// The blob must first fall below y -2 onto the trampoline, then rise faster than 2 units a
		// second.
		Assert.True(Within(() => blob.transform.position.y < -2f));
		Assert.True(Within(() => blob.Body.velocity.y > 2f));
	}

	[Fact]
	public void AFanPushesABlobAlong()
	{
		Place("Fan", new Vector2(-2f, -2f));
		BaseBlob blob = TestAndFire(WallPull);
		Assert.True(Within(() => blob.transform.position.x > 1f));
		// Read straight after the blob passes x 1, while the fan's push is still in its speed.
		Assert.True(blob.Body.velocity.x > 12f);
	}

	[Fact]
	public void ABlenderSwallowsTwoColoursAndDrainsTheirMix()
	{
		Place("Blender", new Vector2(1f, -1f));
		Place("Goal", new Vector2(6f, -4f));
		Place("Rope", Scenes.Level1.RopeCentre);
		Place("Blob", Scenes.Level1.BlobStart);
		Place("Blob", Scenes.Level1.SecondBlobStart);
		// The last blob placed is still selected, so the colour panel turns this second blob blue
		// while the first stays red.
		GameHost.Tap("Color");
		GameHost.Wait(1f);
		GameHost.Tap("ColorBlue");
		GameHost.Tap("Test");
		GameHost.Wait(3f);
		BaseBlob[] blobs = UnityEngine.Object.FindObjectsOfType<BaseBlob>();
		// The two walk together: the second is fired as soon as the first has gone.
		GameObject first = GameHost.Find("Blob"), second = blobs.Single(b => b.gameObject != first).gameObject;
		GameTests.Fire(first, WallPull);
		// The second blob is dragged at once, without Fire's wait, because it walks with the
		// first.
		GameHost.Drag(second, WallPull, 0.5f);
		// Both blobs inside the blender are inactive together before it drains them.
		Assert.True(Within(() => blobs.All(b => !b.gameObject.activeSelf)));
		// The same two blob objects come back active and awake.
		Assert.True(Within(() => blobs.Count(b => b.gameObject.activeSelf && !b.IsDormant) == 2));
		// Red and blue mix to purple.
		Assert.All(blobs, b => Assert.Equal(BlobColor.Purple, b.CurrentColor));
		// Both drain out below y -2.5.
		Assert.All(blobs, b => Assert.True(b.transform.position.y < -2.5f));
	}

	[Fact]
	public void AnUndoInAPlayedLevelReopensABlenderThatWasBlending()
	{
		Place("Blender", new Vector2(1f, -1f));
		// A goal and every star are placed so the level can be won, which CreatorTests.Publish
		// then uses.
		Place("Goal", Scenes.Level1.GoalPosition);
		foreach (Vector2 star in CreatorTests.Stars)
			Place("Star", star);
		Place("Rope", Scenes.Level1.RopeCentre);
		Place("Blob", Scenes.Level1.BlobStart);
		CreatorTests.TestAndWin();
		CreatorTests.Publish("blender");
		Facebook.Unity.FB.LogOut();
		// A second player restarts on the same folder to play the level the first one published.
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", "player-2");
		GameHost.Start(_data);
		GameHost.Tap("LevelSelectBack");
		GameHost.Wait(1f);
		CreatorTests.OpenCreator("bob");
		GameHost.Tap("Newest");
		GameHost.Wait(1f);
		GameHost.Tap("PlayLevel");
		GameHost.Wait(4f);

		Blender blender = UnityEngine.Object.FindObjectOfType<Blender>();
		GameTests.Fire("Blob", WallPull);
		// The entrance stops being a trigger once a blob is inside blending.
		Assert.True(Within(() => !blender.entranceTrigger.isTrigger));
		// Undo puts the blob back on its rope and must open the entrance again.
		GameHost.Tap("Use_undo");
		GameHost.Wait(1f);
		Assert.True(GameHost.Find("Blob").GetComponent<BaseBlob>().IsOnRope);
		Assert.True(blender.entranceTrigger.isTrigger);
	}

	[Fact]
	public void APortalSendsABlobOutOfItsPartner()
	{
		Place("Portal", new Vector2(0f, -0.75f));
		BaseBlob blob = TestAndFire(WallPull);
		// The blob enters low and leaves the partner above y 1.5, still moving right.
		Assert.True(Within(() => blob.transform.position.y > 1.5f));
		Assert.True(blob.Body.velocity.x > 8f);
	}

	[Fact]
	public void APipePortalSendsABlobOutAlongItsExit()
	{
		Place("PipePortal", new Vector2(0f, -0.75f));
		BaseBlob blob = TestAndFire(WallPull);
		Assert.True(Within(() => blob.transform.position.y > 1.5f));
		// The exit speed is 6 to one decimal place.
		Assert.Equal(6f, blob.Body.velocity.x, 1);
	}

	[Fact]
	public void ASpinningBladeKillsABlobThatStainsItsArm()
	{
		Place("Spike", new Vector2(1f, -1f));
		BaseBlob blob = TestAndFire(WallPull);
		Assert.True(Within(() => !blob.gameObject.activeSelf));
		// The blob dies before reaching x 1, where the blade sits.
		Assert.True(blob.transform.position.x < 1f);
		Color red = blob.CurrentColor.GetColor();
		// Either an active blade splat or an active tip splat must carry the blob's red.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<SpikeSplats>(), s =>
			s.bladeSplat.gameObject.activeSelf && s.bladeSplat.color == red || s.tipSplat.gameObject.activeSelf && s.tipSplat.color == red);
	}

	[Fact]
	public void ATriggeredTwoArmedBladeSetUprightTurnsFlatAtTheShotAndLetsTheBlobPass()
	{
		Place("Spike", new Vector2(1f, -2.2f));
		GameHost.Tap("SwitchTo2BladeTriggered");
		GameHost.Tap("Rotate");
		GameHost.Wait(1f);
		// SetSlider at 0.25 taps 65 pixels left of the slider's centre, since (0.25 - 0.5) × 260
		// is -65.
		SetSlider("RotationSlider", 0.25f);
		BaseBlob blob = TestAndFire(WallPull);
		Assert.True(Within(() => blob.transform.position.x > 3f));
		// The blob passes x 3 still active, having gone through the blade.
		Assert.True(blob.gameObject.activeSelf);
	}

	[Fact]
	public void ASawNeedsAPathAndKillsABlobWhileItRunsAlongIt()
	{
		Place("Saw", new Vector2(3f, 1f));
		// A saw dropped away from any path is refused with this message and no saw is made.
		Assert.Equal("Saw must be set on a path", GameHost.Find("InfoText").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Saw>());

		Place("Path", new Vector2(1f, -1f));
		Place("Saw", new Vector2(3f, -1f));
		GameHost.Wait(2f);
		Saw saw = UnityEngine.Object.FindObjectOfType<Saw>();
		// Dropped at x 3 on the path, the saw stays at x 3 to two decimals.
		Assert.Equal(3f, saw.transform.position.x, 2);
		BaseBlob blob = TestAndFire(WallPull);
		saw = UnityEngine.Object.FindObjectOfType<Saw>();
		// The saw's x when the shot starts; it must have moved along the path by the time the blob
		// dies.
		float start = saw.transform.position.x;
		Assert.True(Within(() => !blob.gameObject.activeSelf));
		Assert.NotEqual(start, saw.transform.position.x);
	}

	[Fact]
	public void APaintGunLoadsABlobAndFiresItFromItsMuzzle()
	{
		Place("PaintGun", new Vector2(1.5f, -0.8f));
		BaseBlob blob = TestAndFire(WallPull);
		PaintGun gun = UnityEngine.Object.FindObjectOfType<PaintGun>();
		// The gun holds the blob dormant at its muzzle, compared on x and y only.
		Assert.True(Within(() => blob.IsDormant));
		Assert.Equal((Vector2)gun.muzzle.position, (Vector2)blob.transform.position);
		Assert.True(Within(() => !blob.IsDormant));
		// It fires the blob out at 8 units a second to one decimal place.
		Assert.Equal(8f, blob.Body.velocity.x, 1);
	}

	[Fact]
	public void APipesStreamPushesABlobAlongIt()
	{
		Place("Pipe", new Vector2(-2.5f, -2f));
		BaseBlob blob = TestAndFire(GoalPull);
		Assert.True(Within(() => blob.Body.velocity.x > 6f));
	}

	[Fact]
	public void SprayPaintKillsABlob()
	{
		Place("SprayPaint", new Vector2(-1.2f, -4.5f));
		BaseBlob blob = TestAndFire(GoalPull);
		Assert.True(Within(() => !blob.gameObject.activeSelf));
		// The spray kills the blob above y -3, before it lands.
		Assert.True(blob.transform.position.y > -3f);
	}

	[Fact]
	public void ARazorSplitsABlobIntoTwoSmallOnes()
	{
		Place("Razor", new Vector2(0f, -0.75f));
		TestAndFire(WallPull);
		// The razor leaves exactly two blobs, both small.
		Assert.True(Within(() => UnityEngine.Object.FindObjectsOfType<BaseBlob>().Length == 2));
		Assert.All(UnityEngine.Object.FindObjectsOfType<BaseBlob>(), b => Assert.Equal(BlobSize.Small, b.Size));
	}

	[Fact]
	public void ABalloonHitKillsTheBlobAndTakesItsColour()
	{
		Place("Balloons", new Vector2(0.5f, -1.5f));
		BaseBlob blob = TestAndFire(WallPull);
		Assert.True(Within(() => !blob.gameObject.activeSelf));
		// At least one balloon takes the red of the blob that hit it.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Balloon>(), b => b.CurrentColor == BlobColor.Red);
	}

	[Fact]
	public void ASpongeHitLowersTheBalloons()
	{
		Place("Balloons", new Vector2(0f, -2f));
		TestAndFire(GoalPull);
		BalloonGroup balloons = UnityEngine.Object.FindObjectOfType<BalloonGroup>();
		// The height before the hit; the balloons must drop by more than 1.5.
		float height = balloons.transform.position.y;
		Assert.True(Within(() => balloons.transform.position.y < height - 1.5f));
	}

	[Fact]
	public void ASpongeHitWorksItsLever()
	{
		Place("Lever", new Vector2(-1f, -3.5f));
		Place("Goal", new Vector2(6f, -4f));
		// A second blob is placed so the lever can be hit twice.
		BaseBlob first = TestAndFire(GoalPull, true);
		Lever lever = UnityEngine.Object.FindObjectOfType<Lever>();
		// The first hit plays the left activation.
		Assert.True(Within(() => lever.GetComponent<Animator>().currentState == "Lever_Activate_Left"));
		// The sponge's fill takes the red of the blob that hit it.
		Assert.Equal(BlobColor.Red.GetColor(), (Color32)lever.GetComponentInChildren<Sponge>().transform.Find("Fill").GetComponent<SpriteRenderer>().color);

		// Both hits move right: the first mirrors the lever and the second leaves it mirrored.
		Assert.Equal(180f, lever.transform.eulerAngles.y, 0);
		// The second blob is whichever is not the first.
		GameObject second = UnityEngine.Object.FindObjectsOfType<BaseBlob>().Single(b => b != first).gameObject;
		GameTests.Fire(second, GoalPull);
		Assert.True(Within(() => !second.activeSelf));
		Assert.Equal(180f, lever.transform.eulerAngles.y, 0);
		GameHost.Wait(3.5f);
		// After three and a half seconds the lever plays its left reset.
		Assert.Equal("Lever_Reset_Left", lever.GetComponent<Animator>().currentState);
	}

	[Fact]
	public void ASpongeHitLaunchesTheSeesawsBlob()
	{
		Place("Seesaw", new Vector2(0.2f, -3.2f));
		TestAndFire(GoalPull);
		BaseBlob launched = UnityEngine.Object.FindObjectOfType<Seesaw>().blob;
		// The seesaw's own blob sits dormant until the sponge is hit.
		Assert.True(launched.IsDormant);
		Assert.True(Within(() => !launched.IsDormant && launched.Body.velocity.y > 1f));
	}

	[Fact]
	public void AConveyorCarriesABlobAndFlingsItOffItsEnd()
	{
		Place("Conveyor", new Vector2(-1f, -3f));
		BaseBlob blob = TestAndFire(GoalPull);
		// The blob is kinematic while carried and becomes dynamic again as it leaves.
		Assert.True(Within(() => blob.Body.isKinematic));
		Assert.True(Within(() => !blob.Body.isKinematic));
		// It leaves past either end: left of x -3 or right of x 1.
		Assert.True(blob.transform.position.x < -3f || blob.transform.position.x > 1f);
	}

	[Fact]
	public void AWallTrackTakesASplat()
	{
		Place("Wall", new Vector2(4f, -2f));
		TestAndFire(WallPull);
		Assert.True(Within(() => UnityEngine.Object.FindObjectOfType<PaintSplashPortal>() != null));
		// The splat lands within 0.3 of the wall's y of -2.
		Assert.InRange(UnityEngine.Object.FindObjectOfType<PaintSplashPortal>().transform.position.y, -2.3f, -1.7f);
	}

	/// <summary>Taps a slider of the editor's sub-panels at a fraction of its length.</summary>
	private static void SetSlider(string slider, float fraction) =>
		GameHost.Tap(GameHost.ScreenPointOf(slider) + new Vector2((fraction - 0.5f) * 260f, 0f));

	/// <summary>
	/// Matches the exact type, so subclasses are left out, and Single fails when there is no match
	/// or more than one.
	/// </summary>
	private static T Only<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Single(c => c.GetType() == typeof(T));

	[Fact]
	public void TheBladeAndSawEditorsSwitchTypesAndSpeedAndTheLevelKeepsThem()
	{
		Place("Spike", new Vector2(2f, 2f));
		GameHost.Tap("SwitchTo2BladeTriggered");
		GameHost.Tap("ChangeRotationAmount");
		GameHost.Wait(1f);
		GameHost.Tap("ChangeSpinSpeed");
		GameHost.Wait(1f);
		// Opening the speed panel closes the rotation panel.
		Assert.False(GameHost.Find("subPanelRotateAmount").activeSelf);
		// Opened again while it slides away, the speed panel comes back.
		GameHost.Tap("ChangeRotationAmount");
		GameHost.Tap("ChangeSpinSpeed");
		GameHost.Wait(1f);
		Assert.True(GameHost.Find("subPanelSpeed").activeSelf);
		// SetSlider at 0.9 taps 104 pixels right of the centre, which sets 1.81 rotations a
		// second.
		SetSlider("SpeedSlider", 0.9f);
		Place("Path", new Vector2(0f, -2f));
		Place("Saw", new Vector2(2f, -2f));
		GameHost.Tap("SwitchToTriggeredSaw");
		// Switching the saw type replaces the selected object with one named SawTriggered.
		Assert.Equal("SawTriggered", LevelCreatorManager.Instance.SelectedObject.name);

		// The first pass checks the editor; the second checks the same values after test-playing
		// and returning.
		for (int pass = 0; pass < 2; pass++)
		{
			Assert.Equal("Spike2Triggered", Only<Spike>().name);
			Assert.Equal(2, Only<Spike>().rotationParent.childCount);
			// Both values are checked to two decimals.
			Assert.Equal(1.81f, Only<Spike>().RotationsPerSecond, 2);
			Assert.Equal(0.25f, Only<Spike>().rotationPerFire, 2);
			Assert.Equal("SawTriggered", Only<Saw>().name);
			if (pass == 0) CreatorTests.TestAndEdit();
		}
		// Selecting the saw, in an editor that last saw the other type, keeps it as it is.
		Saw saw = Only<Saw>();
		// Taps 0.4 units above the saw's centre, turned into a screen point.
		GameHost.Tap(GameHost.ScreenPointOf((Vector2)saw.transform.position + new Vector2(0f, 0.4f)));
		Assert.Equal(saw.gameObject, LevelCreatorManager.Instance.SelectedObject);
	}

	[Fact]
	public void TheHoppersSprayColoursPipePressureSeesawBlobAndRotationAreSetAndKept()
	{
		Place("PaintGun", new Vector2(2f, 2f));
		// The hopper size, then a rotation of 270 degrees set by the slider at a quarter.
		GameHost.Tap("ChangeHopperSize3");
		GameHost.Tap("Rotate");
		GameHost.Wait(1f);
		SetSlider("RotationSlider", 0.25f);
		Place("SprayPaint", new Vector2(2f, -3f));
		// Only the second spray colour is changed to green; the first stays red.
		GameHost.Tap("ChangeSprayColor2");
		GameHost.Wait(1f);
		GameHost.Tap("ColorGreen");
		Place("Pipe", new Vector2(-2f, 2f));
		GameHost.Tap("ChangePressure");
		GameHost.Wait(1f);
		// The slider at 0.9 sets the pipe's start speed of 12.05.
		SetSlider("PressureSlider", 0.9f);
		Place("Seesaw", new Vector2(-2f, -3f));
		GameHost.Tap("Color");
		GameHost.Wait(1f);
		// The seesaw's blob is turned yellow through the colour panel.
		GameHost.Tap("ColorYellow");

		for (int pass = 0; pass < 2; pass++)
		{
			Assert.Equal(3, Only<PaintGun>().hopperCount);
			Assert.Equal(270f, Only<PaintGun>().transform.localEulerAngles.z, 0);
			Assert.Equal(BlobColor.Green, Only<DeathSprayCans>().sprayColor2);
			Assert.Equal(BlobColor.Red, Only<DeathSprayCans>().sprayColor1);
			Assert.Equal(12.05f, Only<Pipe>().emission.startSpeed, 2);
			Assert.Equal(BlobColor.Yellow, Only<Seesaw>().blob.CurrentColor);
			if (pass == 0) CreatorTests.TestAndEdit();
		}
	}

	[Fact]
	public void ATracksLoopClosesAndAPathsRightEndOpensAndTheLevelKeepsThemWhenThePathIsSelectedAgain()
	{
		Place("Rope", new Vector2(0f, 2f));
		GameHost.Tap("AddAnchor");
		// After AddAnchor, each anchor of the selected rope has exactly one active handle.
		Assert.All(LevelCreatorManager.Instance.SelectedGroup.BaseGroup.anchors, a => Assert.Single(a.GetComponentsInChildren<AnchorHandle>(false)));
		GameHost.Tap("CloseLoop");
		Place("Path", new Vector2(0f, -3f));
		// Only the path's right end is opened, so its first anchor keeps the blob on.
		GameHost.Tap("SetRightOpen");

		for (int pass = 0; pass < 2; pass++)
		{
			BaseGroup[] groups = UnityEngine.Object.FindObjectsOfType<BaseGroup>();
			BaseGroup rope = groups.Single(g => g.groupType == GroupType.Rope), path = groups.Single(g => g.groupType == GroupType.Path);
			// The rope starts with two anchors, and AddAnchor brings it to three.
			Assert.Equal(3, rope.anchors.Count);
			Assert.True(rope.closed);
			Assert.False(path.anchors.First().canFallOff);
			Assert.True(path.anchors.Last().canFallOff);
			if (pass == 0)
			{
				CreatorTests.TestAndEdit();
				// Tapping the path's point in the level selects the path group again before the
				// second pass.
				GameHost.Tap(GameHost.ScreenPointOf(new Vector2(0f, -3f)));
				Assert.Equal(GroupType.Path, LevelCreatorManager.Instance.SelectedGroup.BaseGroup.groupType);
			}
		}
	}
}
