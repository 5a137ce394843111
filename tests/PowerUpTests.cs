/*
 * xUnit tests that give each test a fresh data folder and game host on level two, then drive
 * power-ups with taps and fired shots and check level state and owned counts. The constructor
 * starts the host and opens the level. Dispose fails the test if any exception was logged, then
 * deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The level's power-ups and the store that sells them, on the second level (the first plays its own walkthrough).</summary>
public class PowerUpTests : IDisposable
{
	/// <summary>
	/// A new Guid per test instance, so saved player data is not shared between tests.
	/// </summary>
	private readonly string _data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

	public PowerUpTests()
	{
		GameHost.Start(_data);
		GameTests.OpenLevelTwo();
	}

	public void Dispose()
	{
		// Checked before cleanup, so a logged exception fails the test even when every assert
		// passed.
		Assert.Empty(Debug.exceptions);
		Directory.Delete(_data, true);
	}

	private static int Owned(string name) => Manager.Data.Player.Extras.GetConsumableIAP(name).Owned;

	[Fact]
	public void UndoTakesBackAShotAndItsSplatSoTheNextShotSplatsAgainAndTheOneAfterPasses()
	{
		GameObject blob = GameHost.Find("Blob");
		GameTests.Fire("Blob", Scenes.Level1.WallPull);
		GameHost.Wait(2f);
		Assert.False(blob.activeSelf);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PaintSplashPortal>());

		GameHost.Tap("Use_undo");
		GameHost.Wait(1f);
		Assert.True(blob.activeSelf);
		// The undone shot's blob counts again, leaving 2.
		Assert.Equal(2, Manager.LevelManager.RemainingBlobs);
		Assert.True(blob.GetComponent<BaseBlob>().IsOnRope);
		Assert.Null(UnityEngine.Object.FindObjectOfType<PaintSplashPortal>());
		Assert.Equal(2, Owned("undo"));

		GameTests.Fire("Blob", Scenes.Level1.WallPull);
		GameHost.Wait(2f);
		Assert.False(blob.activeSelf);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PaintSplashPortal>());

		GameObject second = GameHost.Find("Blob2");
		GameTests.Fire("Blob2", Scenes.Level1.WallPull);
		float furthest = 0f;
		// At most 60 frames, stopping once the blob deactivates. Clearing the wall's x by more
		// than 0.5 shows this shot passed instead of splatting.
		for (int i = 0; i < 60 && second.activeSelf; i++)
		{
			EngineHost.Frame();
			furthest = Mathf.Max(furthest, second.transform.position.x);
		}
		Assert.True(furthest > Scenes.Level1.WallPosition.x + 0.5f);
	}

	[Fact]
	public void TheTutorialPlaysTheRecordedShotToAWin()
	{
		GameHost.Tap("Use_tutorial");
		GameHost.Wait(20f);
		Assert.True(GameHost.Find("GO Success").activeInHierarchy);
		Assert.Equal(Assets.Scripts.Enums.LevelStatus.Completed, Manager.Data.Player.Progress.GetLevel(1).Status);
		Assert.Equal(2, Owned("tutorial"));
	}

	[Fact]
	public void TheCloneMachineCopiesTheBlobTappedAndWithNoneLeftTheStoreOpensOverTheLevel()
	{
		for (int uses = 1; uses <= 3; uses++)
		{
			GameHost.Tap("Use_cloneMachine");
			GameHost.Tap("Blob");
			GameHost.Wait(2f);
			// Each use adds one blob: 3, 4, then 5 remaining, which uses up all 3 owned.
			Assert.Equal(2 + uses, Manager.LevelManager.RemainingBlobs);
		}
		Assert.Equal(0, Owned("cloneMachine"));

		GameHost.Tap("Use_cloneMachine");
		GameHost.Wait(3f);
		Assert.True(GameHost.Find("Store_cloneMachine").activeInHierarchy);
		Assert.Equal(0f, Time.timeScale);
		GameHost.Tap("Store_cloneMachineBuy");
		// Without Approve the buy tap adds nothing. After it, the same tap adds 3.
		Assert.Equal(0, Owned("cloneMachine"));
		StoreStandIn.Approve("cloneMachine");
		GameHost.Tap("Store_cloneMachineBuy");
		Assert.Equal(3, Owned("cloneMachine"));

		GameHost.Tap("StoreExit");
		GameHost.Wait(3f);
		Assert.False(GameHost.Find("Store").activeInHierarchy);
		Assert.Equal(1f, Time.timeScale);
	}
}
