/*
 * Plays the game end to end through GameHost. Each test taps and drags named objects, advances
 * seconds or single frames, and then checks the active scene, what is shown, Time.timeScale and
 * the saved progress. The helpers chain together: ShootLevelOne makes the first level's shot,
 * WinLevelOne waits for the result card, and OpenLevelTwo taps Next into the second level. Fire
 * waits for a blob to reach the firing point before dragging it. Restarting the host on the same
 * folder is how a test checks what was saved. The assembly attribute runs tests one at a time
 * because they share the static host, scenes and time scale.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Enums;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the player does, each played through the host's scenes and the game's own managers,
/// each with its own data folder.
/// </summary>
public class GameTests : IDisposable
{
	/// <summary>
	/// A new Guid per test instance keeps saved progress and settings apart between tests, while
	/// restarts within one test reuse it.
	/// </summary>
	private readonly string _data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

	/// <summary>
	/// xUnit builds a new instance for each test, so every test begins from a fresh start at the
	/// title screen.
	/// </summary>
	public GameTests() => GameHost.Start(_data);

	public void Dispose()
	{
		// Runs after every test body, so any exception logged during play fails the test even when
		// its own assertions passed.
		Assert.Empty(Debug.exceptions);
		Directory.Delete(_data, true);
	}

	/// <summary>
	/// A name that finds nothing reads as not shown; activeInHierarchy also counts inactive
	/// parents, unlike the activeSelf checks used for locks.
	/// </summary>
	internal static bool Shown(string name) => GameHost.Find(name) is GameObject go && go.activeInHierarchy;

	/// <summary>Plays the first level as its tutorial shows: after the comic the drag hint stops time, and the blob is pulled back as shown.</summary>
	private static void ShootLevelOne()
	{
		GameHost.Tap("Play");
		// Eight seconds covers the move from the title to the level selector, the same wait used
		// before every level tap.
		GameHost.Wait(8f);
		GameHost.Tap("Level_001");
		// Ten seconds runs through the comic strip up to the drag hint, matching the two plus
		// eight seconds the tutorial test checks.
		GameHost.Wait(10f);
		// The drag lasts half a second and pulls the blob by the level's winning offset.
		GameHost.Drag("Blob", Scenes.Level1.GoalPull, 0.5f);
	}

	/// <summary>Wins the first level and waits for the game-over card.</summary>
	internal static void WinLevelOne()
	{
		ShootLevelOne();
		// Six seconds lets the shot land and the game-over card appear.
		GameHost.Wait(6f);
	}

	/// <summary>Wins the first level and goes on to the second, which has no walkthrough of its own.</summary>
	internal static void OpenLevelTwo()
	{
		WinLevelOne();
		GameHost.Tap("Next");
		GameHost.Wait(5f);
	}

	/// <summary>Waits for the blob to walk to the rope's right end, so its shots start from one place.</summary>
	internal static void Fire(string blob, Vector2 pull) => Fire(GameHost.Find(blob), pull);

	internal static void Fire(GameObject blob, Vector2 pull)
	{
		// Runs single frames, at most 600, until the blob is within 0.2 of FireFrom on x; for
		// example, if FireFrom.x were 3, frames run until x reaches 2.8. If it never arrives, the
		// drag still happens from wherever it stands.
		for (int i = 0; i < 600 && blob.transform.position.x < Scenes.Level1.FireFrom.x - 0.2f; i++) EngineHost.Frame();
		GameHost.Drag(blob, pull, 0.5f);
	}

	[Fact]
	public void StartsAtTheTitleScreen()
	{
		Assert.Equal("MenuMain", SceneManager.GetActiveScene().name);
		Assert.True(Shown("Title"));
		Assert.True(Shown("Play"));
		Assert.False(Shown("LevelSelector"));
	}

	[Fact]
	public void LevelSelectLoadsOnlyUnlockedLevels()
	{
		GameHost.Tap("Play");
		GameHost.Wait(8f);
		Assert.True(Shown("LevelSelector"));
		// An active Lock child marks the second level as still locked.
		Assert.True(GameHost.Find("Level_002").transform.Find("Lock").gameObject.activeSelf);

		GameHost.Tap("Level_002");
		// Tapping a locked level leaves the menu scene loaded.
		GameHost.Wait(2f);
		Assert.Equal("MenuMain", SceneManager.GetActiveScene().name);

		GameHost.Tap("Level_001");
		GameHost.Wait(4f);
		Assert.Equal("Level_001", SceneManager.GetActiveScene().name);
		// The first level begins with two blobs to fire.
		Assert.Equal(2, Manager.LevelManager.RemainingBlobs);
		Assert.True(Shown("LevelUI"));
	}

	[Fact]
	public void TheFirstLevelGuidesTheShotThatWinsItSlowingTimeAtTheCanAndTheNextLevelStaysUnlocked()
	{
		GameHost.Tap("Play");
		GameHost.Wait(8f);
		GameHost.Tap("Level_001");
		GameHost.Wait(2f);
		Assert.True(Shown("LevelOneAnimationStrip"));
		GameHost.Wait(8f);
		Assert.True(Shown("ImageDrag"));
		Assert.True(Shown("TargetPoint"));
		// A time scale of zero holds play still while the drag hint waits for the player.
		Assert.Equal(0f, Time.timeScale);

		GameHost.Drag("Blob", Scenes.Level1.GoalPull, 0.5f);
		// Starts at normal speed and keeps the lowest time scale seen over 300 frames, so a short
		// slow-motion dip near the can is caught even if it ends before the loop does.
		float slowest = 1f;
		for (int i = 0; i < 300; i++)
		{
			EngineHost.Frame();
			slowest = Mathf.Min(slowest, Time.timeScale);
		}
		Assert.True(slowest < 0.5f);
		GameHost.Wait(4f);
		Assert.True(Shown("GO Success"));
		Assert.True(Shown("Next"));
		var progress = Manager.Data.Player.Progress;
		// Levels are indexed from zero: index 0 is Level_001, now completed, and index 1 is
		// unlocked by the win.
		Assert.Equal(LevelStatus.Completed, progress.GetLevel(0).Status);
		Assert.Equal(LevelStatus.Unlocked, progress.GetLevel(1).Status);

		// Starting again on the same folder reloads the saved progress rather than the state in
		// memory.
		GameHost.Start(_data);
		Assert.Equal(LevelStatus.Unlocked, Manager.Data.Player.Progress.GetLevel(1).Status);
		GameHost.Tap("Play");
		GameHost.Wait(2f);
		Assert.False(GameHost.Find("Level_002").transform.Find("Lock").gameObject.activeSelf);
	}

	[Fact]
	public void NextAfterAWinPlaysTheNextLevelWithItsTutorialAndTheGameOverIsReported()
	{
		ShootLevelOne();
		// Polls up to 600 frames for the card's Next button.
		for (int i = 0; i < 600 && !Shown("Next"); i++) EngineHost.Frame();
		GameHost.Tap("Next");
		// The first tap on Next leaves the card in place; only the second tap loads the next
		// level.
		Assert.True(Shown("Next"));
		GameHost.Wait(2f);
		// Exactly one LevelComplete event must carry this level's id with won set.
		Assert.Single(UnityEngine.Analytics.Analytics.sent, e => e.name == "LevelComplete" && (string)e.data["levelId"] == "Level_001" && (bool)e.data["won"]);

		GameHost.Tap("Next");
		GameHost.Wait(5f);
		Assert.Equal("Level_002", SceneManager.GetActiveScene().name);
		// CurrentLevel is zero-based, so 1 is Level_002.
		Assert.Equal(1, Manager.Data.Player.Progress.CurrentLevel);
		Assert.True(Shown("LevelUI"));
		Assert.False(Shown("GO Success"));
		Assert.True(Shown("tutorialHighlight"));
		Assert.True(Shown("ImageTap"));
	}

	[Fact]
	public void ABlobFiredAtTheWallSplatsItsColourAndLosingEveryBlobFailsTheLevel()
	{
		OpenLevelTwo();
		// The wall shot misses the goal, so the first of the two blobs is lost.
		Fire("Blob", Scenes.Level1.WallPull);
		GameHost.Wait(2f);

		PaintSplashPortal splat = UnityEngine.Object.FindObjectOfType<PaintSplashPortal>();
		Assert.NotNull(splat);
		Assert.Equal(BlobColor.Red, splat.CurrentColor);
		// The splat lands on the wall at the right, beyond x 6.
		Assert.True(splat.transform.position.x > 6f);
		Assert.False(GameHost.Find("Blob").activeSelf);
		// One blob lost leaves one, and the level goes on.
		Assert.Equal(1, Manager.LevelManager.RemainingBlobs);
		Assert.False(Manager.LevelManager.GameOver);

		Fire("Blob2", Scenes.Level1.WallPull);
		GameHost.Wait(6f);
		// With both blobs lost the failure card shows, without Next.
		Assert.True(Shown("GO Failure"));
		Assert.False(Shown("Next"));
		// A failed second level keeps its own unlock and does not open the third.
		Assert.Equal(LevelStatus.Unlocked, Manager.Data.Player.Progress.GetLevel(1).Status);
		Assert.Equal(LevelStatus.Locked, Manager.Data.Player.Progress.GetLevel(2).Status);
	}

	[Fact]
	public void RetryReloadsTheLevelWithoutItsLoadingPoster()
	{
		OpenLevelTwo();
		Fire("Blob", Scenes.Level1.WallPull);
		GameHost.Wait(2f);
		GameHost.Tap("RetryButton");
		GameHost.Wait(5f);
		Assert.Equal("Level_002", SceneManager.GetActiveScene().name);
		// The reload restores both blobs and clears the earlier splat.
		Assert.Equal(2, Manager.LevelManager.RemainingBlobs);
		Assert.Null(UnityEngine.Object.FindObjectOfType<PaintSplashPortal>());
		Assert.False(Shown("Poster"));
		// The time scale is back to normal after the reload.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void LeavingTheAppSavesAndComingBackPausesTheLevel()
	{
		OpenLevelTwo();
		// Going to the background and back is the path that saves the game and pauses the level.
		GameHost.Background(true);
		GameHost.Background(false);
		GameHost.Wait(3f);
		Assert.True(Shown("Pause"));
		Assert.Equal(0f, Time.timeScale);

		// Restarting reads the saved current level, still the second.
		GameHost.Start(_data);
		Assert.Equal(1, Manager.Data.Player.Progress.CurrentLevel);
	}

	[Fact]
	public void PauseStopsTimeAndResumeStartsIt()
	{
		OpenLevelTwo();
		GameHost.Tap("PauseButton");
		GameHost.Wait(3f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown("Pause"));
		Assert.Contains("Resume", GameHost.Screen());
		// The blob's position is taken while paused and must not change over a further second.
		Vector3 blob = GameHost.Find("Blob").transform.position;
		GameHost.Wait(1f);
		Assert.Equal(blob, GameHost.Find("Blob").transform.position);

		GameHost.Tap("Resume");
		GameHost.Wait(3f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown("Pause"));
		// Once resumed, the blob moves again.
		Assert.NotEqual(blob, GameHost.Find("Blob").transform.position);
	}

	[Fact]
	public void TheSoundSwitchMutesEverySoundAndIsKept()
	{
		GameHost.Tap("Options");
		GameHost.Wait(1f);
		// The switch shows SoundOff while sound is on; tapping it mutes and swaps in SoundOn.
		Assert.True(Shown("SoundOff"));
		GameHost.Tap("SoundOff");
		Assert.False(Manager.Audio.SoundOn);
		Assert.True(Shown("SoundOn"));

		// The count of played sounds is taken before a tap that would normally play one, and must
		// not grow.
		int played = AudioSource.played.Count;
		GameHost.Tap("Options");
		GameHost.Wait(1f);
		Assert.Equal(played, AudioSource.played.Count);

		GameHost.Start(_data);
		// The muted setting survives a restart on the same folder.
		Assert.False(Manager.Audio.SoundOn);
	}
}
