using System;
using System.IO;
using Assets.Scripts.Managers;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The level's power-ups and the store that sells them.</summary>
public class PowerUpTests : IDisposable
{
	private readonly string _data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

	public PowerUpTests()
	{
		GameHost.Start(_data);
		GameHost.Tap("Play");
		GameHost.Wait(8f);
		GameHost.Tap("Level_001");
		GameHost.Wait(4f);
	}

	public void Dispose()
	{
		Assert.Empty(Debug.exceptions);
		Directory.Delete(_data, true);
	}

	private static int Owned(string name) => Manager.Data.Player.Extras.GetConsumableIAP(name).Owned;

	[Fact]
	public void UndoPutsAFiredBlobBackOnItsRope()
	{
		GameObject blob = GameHost.Find("Blob");
		GameHost.Drag("Blob", Scenes.Level1.WallPull, 0.5f);
		GameHost.Wait(2f);
		Assert.False(blob.activeSelf);
		Assert.Equal(1, Manager.LevelManager.RemainingBlobs);

		GameHost.Tap("Use_undo");
		GameHost.Wait(1f);
		Assert.True(blob.activeSelf);
		Assert.Equal(2, Manager.LevelManager.RemainingBlobs);
		Assert.True(blob.GetComponent<Assets.Scripts.Blobs.BaseBlob>().IsOnRope);
		Assert.Equal(2, Owned("undo"));
	}

	[Fact]
	public void TheTutorialPlaysTheRecordedShotToAWin()
	{
		GameHost.Tap("Use_tutorial");
		GameHost.Wait(20f);
		Assert.True(GameHost.Find("GO Success").activeInHierarchy);
		Assert.Equal(Assets.Scripts.Enums.LevelStatus.Completed, Manager.Data.Player.Progress.GetLevel(0).Status);
		Assert.Equal(2, Owned("tutorial"));
	}

	[Fact]
	public void TheCloneMachineCopiesTheNextBlobTapped()
	{
		GameHost.Tap("Use_cloneMachine");
		GameHost.Tap("Blob");
		GameHost.Wait(1f);
		Assert.Equal(3, Manager.LevelManager.RemainingBlobs);
		Assert.Equal(2, Owned("cloneMachine"));
	}

	[Fact]
	public void WithNoneLeftTheStoreOpensAndItsPurchasesAreDeclinedUnlessPaid()
	{
		Manager.Data.Player.Extras.GetConsumableIAP("cloneMachine").Owned = 0;
		GameHost.Tap("Use_cloneMachine");
		GameHost.Wait(3f);
		Assert.True(GameHost.Find("Store").activeInHierarchy);
		Assert.True(GameHost.Find("Store_cloneMachine").activeInHierarchy);

		GameHost.Tap("Store_cloneMachineBuy");
		Assert.Equal(0, Owned("cloneMachine"));

		StoreStandIn.Approve("cloneMachine");
		GameHost.Tap("Store_cloneMachineBuy");
		Assert.Equal(3, Owned("cloneMachine"));
	}
}
