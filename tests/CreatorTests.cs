/*
 * Drives the game end to end through GameHost, by tapping named objects, dragging, typing and
 * waiting, to check the level creator: creator sign-in, placing and editing items, test play,
 * publishing, and how another player lists, searches, plays, rates and loses levels. Each test
 * instance gets its own temporary data folder, which SignIn passes to GameHost.Start and Dispose
 * deletes. The helpers run in a set order: SignIn leaves the creator menu open, BuildLevel opens
 * the editor and places six objects, TestAndWin plays them in the DynamicLevel scene to the
 * success panel, and Publish names and publishes the level from there. A second SignIn in one
 * test, with another Facebook id, acts as a second player on the same folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Assets.Scripts.Blobs;
using Assets.Scripts.Enums;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Assets.Scripts.UI;
using Host;
using LevelCreator;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The level creator: signing in, building and publishing a level, and what players do with it.</summary>
public class CreatorTests : IDisposable
{
	private readonly string _data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

	/// <summary>
	/// Runs after every test. It clears the id that SignIn set and logs out, then fails the test if
	/// Debug.exceptions holds anything, and only after that removes the data folder and everything
	/// in it.
	/// </summary>
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", null);
		Facebook.Unity.FB.LogOut();
		Assert.Empty(Debug.exceptions);
		Directory.Delete(_data, true);
	}

	/// <summary>Starts the game as a Facebook player and opens the creator menu under a creator name.</summary>
	private void SignIn(string facebookId, string username)
	{
		// Logging out comes before the id is set and the game starts, so every call, including a
		// second one for another player in the same test, begins from FB.LogOut.
		Facebook.Unity.FB.LogOut();
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", facebookId);
		// Every call passes the same _data folder, so a second player starts on the files the
		// first one left, such as player.dat.
		GameHost.Start(_data);
		OpenCreator(username);
	}

	/// <summary>Taps Create on the title screen and, in the creator menu, takes a creator name once an empty one is refused.</summary>
	internal static void OpenCreator(string username)
	{
		GameHost.Tap("Create");
		GameHost.Wait(2f);
		Assert.Equal("LevelCreatorMenu", Scene);
		// Confirming before anything is typed must be refused, which shows as the panel staying up
		// with UsernameTaken visible.
		GameHost.Tap("UsernameOk");
		GameHost.Wait(1f);
		Assert.True(GameHost.Find("UsernamePanel").activeInHierarchy);
		Assert.True(GameHost.Find("UsernameTaken").activeInHierarchy);
		// The tap selects the field (InputField.OnPointerClick calls Select) before Type enters
		// the name. LevelName and Search follow the same tap-then-type order.
		GameHost.Tap("Username");
		GameHost.Type(username);
		GameHost.Tap("UsernameOk");
		GameHost.Wait(1f);
		// The panel closing is what shows that the name was accepted.
		Assert.False(GameHost.Find("UsernamePanel").activeInHierarchy);
	}

	/// <summary>
	/// Both ends go through GameHost.ScreenPointOf: the start from the palette object's name and
	/// the end from a world position. The drag lasts 0.5 seconds.
	/// </summary>
	internal static void DragInto(string palette, Vector2 world) =>
		GameHost.Drag(GameHost.ScreenPointOf(palette), GameHost.ScreenPointOf(world), 0.5f);

	private static void TapAt(Vector2 world) => GameHost.Tap(GameHost.ScreenPointOf(world));

	/// <summary>
	/// The scene name is compared after each wait to check which scene a tap led to.
	/// </summary>
	private static string Scene => SceneManager.GetActiveScene().name;

	/// <summary>Three stars along the pull that drops the blob in the can.</summary>
	internal static readonly Vector2[] Stars = { new Vector2(-2.5f, -1.25f), new Vector2(-1.75f, -2f), new Vector2(-1f, -2.75f) };

	/// <summary>
	/// Opens a new level in the editor and builds the stand-in level's shot: a blob on a rope, a
	/// paint can, and three stars along the pull that drops the blob in the can.
	/// </summary>
	private static void BuildLevel()
	{
		GameHost.Tap("NewLevel");
		GameHost.Wait(3f);
		Assert.Equal("LevelCreator", Scene);
		// Rope, blob and goal take Scenes.Level1's positions, so firing along
		// Scenes.Level1.GoalPull in TestAndWin can win.
		DragInto("DragRope", Scenes.Level1.RopeCentre);
		DragInto("DragBlob", Scenes.Level1.BlobStart);
		DragInto("DragGoal", Scenes.Level1.GoalPosition);
		foreach (Vector2 star in Stars)
			DragInto("DragStar", star);
		GameHost.Wait(1f);
		// There are six objects in all: one rope, one blob, one goal and the three Stars.
		Assert.Equal(6, LevelCreatorManager.Instance.Objects.Count());
	}

	/// <summary>Tests the level being edited and wins it with all three stars, which offers saving and publishing.</summary>
	internal static void TestAndWin()
	{
		GameHost.Tap("Test");
		GameHost.Wait(3f);
		Assert.Equal("DynamicLevel", Scene);
		// GameTests.Fire is given the object named Blob and GoalPull. Eight seconds pass before
		// the success panel must be showing.
		GameTests.Fire("Blob", Scenes.Level1.GoalPull);
		GameHost.Wait(8f);
		Assert.True(GameHost.Find("SuccessPanel").activeInHierarchy);
	}

	/// <summary>Builds a level, wins its test and publishes it; returns its id.</summary>
	private static string PublishLevel(string name)
	{
		// This runs after SignIn, which leaves the creator menu open for BuildLevel's NewLevel
		// tap. The order matters because Publish starts from the success panel that TestAndWin
		// leaves.
		BuildLevel();
		TestAndWin();
		return Publish(name);
	}

	/// <summary>Publishes the level whose test was just won under a name; returns its id.</summary>
	internal static string Publish(string name)
	{
		GameHost.Tap("LevelName");
		GameHost.Type(name);
		GameHost.Tap("Publish");
		GameHost.Wait(3f);
		Assert.Equal("LevelCreatorMenu", Scene);
		// The id is read from the level object the manager holds after publishing. The tests use
		// it to find the level in lists and as the name of its entry in the menu.
		return Manager.AWSManager.CurrentLevelObject_Private.levelId;
	}

	[Fact]
	public void APublishedLevelIsListedAndAnotherPlayerFindsPlaysAndRatesIt()
	{
		SignIn("player-1", "alice");
		string levelId = PublishLevel("my level");
		Assert.NotNull(GameHost.Find(levelId));

		// A second player on the same data folder must find alice's level under Newest, with its
		// id, name and author.
		SignIn("player-2", "bob");
		GameHost.Tap("Newest");
		GameHost.Wait(1f);
		Assert.Contains(LevelCreatorMenu.Instance.DiscoverLevels, l => l.levelId == levelId && l.levelName == "my level" && l.authorName == "alice");

		GameHost.Tap("Search");
		GameHost.Type("my level");
		GameHost.Tap("SearchGo");
		GameHost.Wait(1f);
		Assert.Contains(LevelCreatorMenu.Instance.SearchResults, l => l.levelId == levelId);

		GameHost.Tap("PlayLevel");
		GameHost.Wait(4f);
		Assert.Equal("DynamicLevel", Scene);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Goal>());
		// Played from the menu rather than from the editor, the creator's test UI stays off.
		Assert.False(LevelCreatorUI.Instance.TestUIActive);

		// A win asks for a rating; back in the creator menu, the level's card rates it again,
		// and the second rating by the same player replaces the first.
		GameTests.Fire("Blob", Scenes.Level1.GoalPull);
		GameHost.Wait(8f);
		GameHost.Tap("Next");
		GameHost.Wait(1f);
		GameHost.Tap("Rate4");
		GameHost.Tap("SubmitRating");
		GameHost.Wait(4f);
		Assert.Equal("LevelCreatorMenu", Scene);
		GameHost.Tap("Newest");
		GameHost.Wait(1f);
		GameHost.Tap("Rate");
		GameHost.Tap("Rate3");
		GameHost.Tap("SubmitRating");
		GameHost.Wait(1f);
		GameHost.Tap("Newest");
		GameHost.Wait(1f);
		// Single also requires the level to be listed exactly once. After bob's Rate4 and then
		// Rate3, countR4 reads 0 and countR3 reads 1.
		LevelCreationData rated = LevelCreatorMenu.Instance.DiscoverLevels.Single(l => l.levelId == levelId);
		Assert.Equal(0, rated.countR4);
		Assert.Equal(1, rated.countR3);

		// Played today, it is among today's and this week's most played, by the day of the year.
		foreach (string list in new[] { "Today", "Week" })
		{
			GameHost.Tap(list);
			GameHost.Wait(1f);
			// week is the day of the year divided by 7 with integer division: day 45 gives week 6,
			// and day 6 gives week 0. Both are compared with DateTime.UtcNow when the assert runs.
			Assert.Contains(LevelCreatorMenu.Instance.DiscoverLevels, l => l.levelId == levelId
				&& l.dayOfYear == DateTime.UtcNow.DayOfYear && l.week == DateTime.UtcNow.DayOfYear / 7);
		}
	}

	[Fact]
	public void APlayerWithAnOlderSaveWinsAPublishedLevelAndItIsRecorded()
	{
		SignIn("player-1", "alice");
		string levelId = PublishLevel("older save");

		// An older version's save: fewer levels and no list of the creator levels played.
		string save = Path.Combine(_data, "player.dat");
		// The save is JSON in player.dat under the data folder. Its Progress object holds
		// _levelCreatorIds and the _levels array.
		JsonNode player = JsonNode.Parse(File.ReadAllText(save));
		JsonObject progress = player["Progress"].AsObject();
		progress.Remove("_levelCreatorIds");
		// Entries past the first 100 are removed from the end, so an array of 120 keeps indexes 0
		// to 99.
		JsonArray levels = progress["_levels"].AsArray();
		while (levels.Count > 100) levels.RemoveAt(levels.Count - 1);
		// The file is rewritten before the next SignIn starts the game again on this folder.
		File.WriteAllText(save, player.ToJsonString());

		SignIn("player-2", "bob");
		GameHost.Tap("Newest");
		GameHost.Wait(1f);
		GameHost.Tap("PlayLevel");
		GameHost.Wait(4f);
		GameTests.Fire("Blob", Scenes.Level1.GoalPull);
		GameHost.Wait(8f);
		// HasPlayed must report the level after the win, even though the save was edited as above.
		Assert.True(Manager.Data.Player.Progress.HasPlayed(levelId));
	}

	[Fact]
	public void AnAuthorDeletesTheirLevelAndASearchForItFindsNothing()
	{
		SignIn("player-1", "alice");
		string levelId = PublishLevel("short lived");
		// Delete is tapped in the creator menu right after Publish returns there. The entry named
		// by the level id must then be gone.
		GameHost.Tap("Delete");
		GameHost.Wait(1f);
		Assert.Null(GameHost.Find(levelId));

		GameHost.Tap("MyLevelsTab");
		GameHost.Wait(1f);
		Assert.Empty(LevelCreatorMenu.Instance.CreateLevels);
		// For another player, the level is missing both from Newest and from a search by its name.
		// The Loading indicator must end hidden even when the search finds nothing.
		SignIn("player-2", "bob");
		GameHost.Tap("Newest");
		GameHost.Wait(1f);
		Assert.Empty(LevelCreatorMenu.Instance.DiscoverLevels);
		GameHost.Tap("Search");
		GameHost.Type("short lived");
		GameHost.Tap("SearchGo");
		GameHost.Wait(1f);
		Assert.Empty(LevelCreatorMenu.Instance.SearchResults);
		Assert.False(GameHost.Find("Loading").activeInHierarchy);
	}

	[Fact]
	public void LeavingTheCreatorMenuAndComingBackListsTheLevelsAgain()
	{
		SignIn("player-1", "alice");
		// CreatorBack leaves the menu and Create reopens it. Loading must be hidden again after
		// the return.
		GameHost.Tap("CreatorBack");
		GameHost.Wait(2f);
		GameHost.Tap("Create");
		GameHost.Wait(2f);
		Assert.Equal("LevelCreatorMenu", Scene);
		Assert.False(GameHost.Find("Loading").activeInHierarchy);
	}

	[Fact]
	public void ATapSelectsAPlacedObjectAndAnAnchorHandleDragsItsAnchor()
	{
		SignIn("player-1", "alice");
		BuildLevel();
		Goal goal = UnityEngine.Object.FindObjectOfType<Goal>();
		TapAt(Scenes.Level1.GoalPosition);
		GameHost.Wait(1f);
		Assert.Equal(goal.gameObject, LevelCreatorManager.Instance.SelectedObject);
		// (-1, -2.75) is the last of the Stars, so this tap selects a star, and the Properties
		// panel shows for it.
		TapAt(new Vector2(-1f, -2.75f));
		GameHost.Wait(1f);
		Assert.NotNull(LevelCreatorManager.Instance.SelectedObject.GetComponent<Assets.Scripts.Components.LevelStar>());
		Assert.True(GameHost.Find("Properties").activeInHierarchy);

		// The tap at (-6, -1) must select the rope, which is found by its BaseGroup component.
		TapAt(new Vector2(-6f, -1f));
		Assets.Scripts.Groups.BaseGroup rope = LevelCreatorManager.Instance.SelectedObject.GetComponent<Assets.Scripts.Groups.BaseGroup>();
		Assert.NotNull(rope);
		// The drag presses the handle at (-7, -1) and releases at (-7.1, 1.1). Anchor 0 must then
		// sit at (-7, 1) to three decimal places, not at the release point.
		GameHost.Drag(GameHost.ScreenPointOf(new Vector2(-7f, -1f)), GameHost.ScreenPointOf(new Vector2(-7.1f, 1.1f)), 0.5f);
		Assert.Equal(0f, Vector2.Distance(new Vector2(-7f, 1f), rope.anchors[0].transform.position), 3);
		// The EdgeCollider2D points are local, so each one goes through the line's TransformPoint.
		// One of them must lie within 0.01 of the moved anchor.
		EdgeCollider2D line = rope.GetComponentInChildren<EdgeCollider2D>();
		Assert.Contains(line.points, p => Vector2.Distance(line.transform.TransformPoint(p), new Vector2(-7f, 1f)) < 0.01f);

		// A tap at (3, 2), where nothing was placed, clears the selection and hides Properties.
		TapAt(new Vector2(3f, 2f));
		GameHost.Wait(1f);
		Assert.Null(LevelCreatorManager.Instance.SelectedObject);
		Assert.False(GameHost.Find("Properties").activeInHierarchy);
	}

	[Fact]
	public void AnAreaArrowAddsANeighbourThatTheLevelKeepsAndPlayMovesToAndBack()
	{
		SignIn("player-1", "alice");
		BuildLevel();
		// RightArrow moves the camera to a neighbouring area 19.2 units to the right.
		GameHost.Tap("RightArrow");
		GameHost.Wait(2f);
		Assert.Equal(19.2f, Camera.main.transform.position.x, 2);
		// The goal dropped at x 20 lies in that area, which raises the count from 6 to 7.
		DragInto("DragGoal", new Vector2(20f, -3f));
		GameHost.Wait(1f);
		Assert.Equal(7, LevelCreatorManager.Instance.Objects.Count());

		GameHost.Tap("Test");
		GameHost.Wait(3f);
		// In test play the level has both areas and both goals.
		Assert.Equal(2, UnityEngine.Object.FindObjectOfType<Assets.Scripts.UI.AreaController>().areas.Count);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Goal>().Length);
		// A tap, then a drag too short to swipe somewhere else, leaves the view where it is.
		GameHost.Tap(new Vector2(1200, 300));
		GameHost.Drag(new Vector2(700, 300), new Vector2(720, 300), 0.3f);
		GameHost.Wait(2f);
		Assert.Equal(0f, Camera.main.transform.position.x, 2);
		// A 500-pixel drag to the left moves the view to the right-hand area at 19.2. LeftArrow
		// then brings it back to 0.
		GameHost.Drag(new Vector2(1200, 300), new Vector2(700, 300), 0.3f);
		GameHost.Wait(2f);
		Assert.Equal(19.2f, Camera.main.transform.position.x, 2);
		GameHost.Tap("LeftArrow");
		GameHost.Wait(2f);
		Assert.Equal(0f, Camera.main.transform.position.x, 2);
	}

	[Fact]
	public void EditsAfterARefusedBlobAreUndoneAndADeleteIsUndoneAndKept()
	{
		SignIn("player-1", "alice");
		BuildLevel();
		// A second blob is dropped at (3, 2). Everything after this is an edit made after that
		// drop.
		DragInto("DragBlob", new Vector2(3f, 2f));
		GameHost.Wait(1f);
		Goal goal = UnityEngine.Object.FindObjectOfType<Goal>();
		TapAt(Scenes.Level1.GoalPosition);
		GameHost.Wait(1f);
		// With the goal selected, Invert turns it to 180 degrees about y, and Undo brings it back
		// to 0. Both are checked at once, with no wait.
		GameHost.Tap("Invert");
		Assert.Equal(180f, goal.transform.localEulerAngles.y, 3);
		GameHost.Tap("Undo");
		Assert.Equal(0f, goal.transform.localEulerAngles.y, 3);
		GameHost.Wait(1f);

		TapAt(Scenes.Level1.GoalPosition);
		GameHost.Wait(1f);
		// Delete only deactivates the goal, so Undo brings back the very same object.
		GameHost.Tap("Delete");
		Assert.False(goal.gameObject.activeSelf);
		GameHost.Tap("Undo");
		Assert.True(goal.gameObject.activeSelf);
		// The level must still be winnable after these edits and undos.
		TestAndWin();
	}

	[Fact]
	public void TheItemsOpenWithTheSecondLevelOrTheUnlockAllPurchase()
	{
		SignIn("player-1", "alice");
		GameHost.Tap("NewLevel");
		GameHost.Wait(3f);
		// The rope needs no unlock: its lock is hidden from the start.
		Assert.False(GameHost.Find("RopeLock").activeInHierarchy);
		// Placing the trampoline while it is locked shows its lock and LockedPanel and adds
		// nothing.
		ItemTests.Place("Trampoline", new Vector2(0f, -3f));
		Assert.True(GameHost.Find("TrampolineLock").activeInHierarchy);
		Assert.True(GameHost.Find("LockedPanel").activeInHierarchy);
		Assert.Empty(LevelCreatorManager.Instance.Objects);

		GameHost.Tap("LockedClose");
		GameHost.Tap("Backgrounds");
		GameHost.Wait(1f);
		GameHost.Tap("BackgroundGarden");
		Assert.True(GameHost.Find("LockedPanel").activeInHierarchy);
		// The refused Garden background leaves the area type on Shed.
		Assert.Equal(AreaTypes.Shed, UnityEngine.Object.FindObjectOfType<AreaController>().areaType);
		GameHost.Tap("LockedClose");
		GameHost.Tap("Exit");
		GameHost.Wait(3f);
		GameHost.Tap("CreatorBack");
		GameHost.Wait(2f);
		GameHost.Tap("Options");
		GameHost.Wait(1f);
		GameHost.Tap("Shop");
		GameHost.Wait(1f);
		GameHost.Tap("Tab_Special");
		// Approve for unlockall is called before the buy tap. Then the store is left and a new
		// level is opened.
		UnityEngine.Purchasing.StoreStandIn.Approve("unlockall");
		GameHost.Tap("Store_SpecialBuy");
		GameHost.Tap("StoreExit");
		GameHost.Wait(1f);
		GameHost.Tap("Create");
		GameHost.Wait(2f);
		GameHost.Tap("NewLevel");
		GameHost.Wait(3f);
		ItemTests.Place("Trampoline", new Vector2(0f, -3f));
		// After the purchase, the same placing succeeds with one object and no lock, and Garden is
		// taken without LockedPanel.
		Assert.False(GameHost.Find("TrampolineLock").activeInHierarchy);
		Assert.Single(LevelCreatorManager.Instance.Objects);
		GameHost.Tap("Backgrounds");
		GameHost.Wait(1f);
		GameHost.Tap("BackgroundGarden");
		Assert.False(GameHost.Find("LockedPanel").activeInHierarchy);
		// Garden must survive a test play and the return to editing, both as the area type and as
		// the background sprite's name.
		TestAndEdit();
		Assert.Equal(AreaTypes.Garden, UnityEngine.Object.FindObjectOfType<AreaController>().areaType);
		Assert.Equal("Garden", UnityEngine.Object.FindObjectOfType<Area>().background.sprite.name);
	}

	/// <summary>Test-plays the level being edited and goes back to editing it.</summary>
	internal static void TestAndEdit()
	{
		GameHost.Tap("Test");
		GameHost.Wait(3f);
		Assert.Equal("DynamicLevel", Scene);
		GameHost.Tap("TestPanelEdit");
		GameHost.Wait(3f);
		Assert.Equal("LevelCreator", Scene);
	}

	[Fact]
	public void ColouredBlobsMixThePaintCanAndBrownFailsTheLevel()
	{
		SignIn("player-1", "alice");
		GameHost.Tap("NewLevel");
		GameHost.Wait(3f);
		DragInto("DragRope", Scenes.Level1.RopeCentre);
		DragInto("DragBlob", Scenes.Level1.BlobStart);
		DragInto("DragBlob", Scenes.Level1.SecondBlobStart);
		// Color and then ColorBlue, tapped right after the second blob is placed, leave exactly
		// one blob blue, as test play shows.
		GameHost.Tap("Color");
		GameHost.Wait(1f);
		GameHost.Tap("ColorBlue");
		DragInto("DragGoal", Scenes.Level1.GoalPosition);

		GameHost.Tap("Test");
		GameHost.Wait(3f);
		Goal can = UnityEngine.Object.FindObjectOfType<Goal>();
		// The can starts Red.
		Assert.Equal(BlobColor.Red, can.CurrentColor);
		BaseBlob[] blobs = UnityEngine.Object.FindObjectsOfType<BaseBlob>();
		// Blue into a Red can gives Purple. Red added to Purple then gives Brown, which shows
		// FailurePanel. The blobs are picked by colour, so the order they were placed in does not
		// matter.
		GameTests.Fire(blobs.Single(b => b.CurrentColor == BlobColor.Blue).gameObject, Scenes.Level1.GoalPull);
		GameHost.Wait(2f);
		Assert.Equal(BlobColor.Purple, can.CurrentColor);
		GameTests.Fire(blobs.Single(b => b.CurrentColor == BlobColor.Red).gameObject, Scenes.Level1.GoalPull);
		GameHost.Wait(6f);
		Assert.Equal(BlobColor.Brown, can.CurrentColor);
		Assert.True(GameHost.Find("FailurePanel").activeInHierarchy);

		// TestEdit goes from the failure panel back to the editor, where the blue blob is still
		// there.
		GameHost.Tap("TestEdit");
		GameHost.Wait(3f);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<BaseBlob>(), b => b.CurrentColor == BlobColor.Blue);
		// A can given its own colour again is cleared.
		TapAt(Scenes.Level1.GoalPosition);
		GameHost.Wait(1f);
		GameHost.Tap("Color");
		GameHost.Wait(1f);
		GameHost.Tap("ColorRed");
		Assert.Equal(BlobColor.White, UnityEngine.Object.FindObjectOfType<Goal>().CurrentColor);
	}
}

