/*
 * Tests the title screen's other paths: signing in for the creator, the developer panel, sharing,
 * the menus, the developer tools and the store's special offer. Each test starts GameHost itself
 * on a fresh folder, so it can first set GAME_FACEBOOK_ID or GAME_TEST_TOOLS. With no id the
 * creator stays locked, a player id opens it, and the id FB_ADMIN_ID_1 reaches the developer
 * panel. GAME_TEST_TOOLS adds a test image, and a tap at a fixed screen point that adds a blob.
 * Dispose clears the id, signs out and deletes the folder.
 */
using System;
using System.IO;
using Assets.Scripts.Managers;
using Facebook.Unity;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The title screen's other buttons: signing in for the creator, sharing, and the store's special offer.</summary>
public class MenuTests : IDisposable
{
	private readonly string _data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", null);
		FB.LogOut();
		Assert.Empty(Debug.exceptions);
		Directory.Delete(_data, true);
	}

	[Fact]
	public void WithoutAFacebookAccountTheCreatorStaysLockedAndTheLoginErrorShows()
	{
		GameHost.Start(_data);
		// No id is set here, so the lock shows, and tapping Create shows the login error and stays
		// on the title.
		Assert.True(GameHost.Find("CreateLock").activeInHierarchy);
		GameHost.Tap("Create");
		GameHost.Wait(1f);
		Assert.True(GameHost.Find("LoginError").activeInHierarchy);
		Assert.Equal("MenuMain", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void AnAdminAccountOpensTheDeveloperPanel()
	{
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", "FB_ADMIN_ID_1");
		GameHost.Start(_data);
		GameHost.Tap("Create");
		GameHost.Wait(2f);
		Assert.True(GameHost.Find("DeveloperPanel").activeInHierarchy);
	}

	[Fact]
	public void SharingTheGamePostsToFacebookOnlyOnceSignedIn()
	{
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", "player-1");
		GameHost.Start(_data);
		// The count of FB.shares before the share button is tapped.
		int shares = FB.shares.Count;
		GameHost.Tap("Options");
		GameHost.Wait(1f);
		GameHost.Tap("Facebook");
		// Before the creator has been opened, the share tap adds nothing.
		Assert.Equal(shares, FB.shares.Count);

		GameHost.Tap("Create");
		GameHost.Wait(2f);
		GameHost.Tap("CreatorBack");
		GameHost.Wait(2f);
		GameHost.Tap("Facebook");
		// After visiting the creator and coming back, the same button adds exactly one share.
		Assert.Equal(shares + 1, FB.shares.Count);
	}

	[Fact]
	public void TheLeaderboardAndOptionsScreensOpenAndGoBackAndAnAreaComicWaitsForItsLevel()
	{
		GameHost.Start(_data);
		GameHost.Tap("ShowLeaderboard");
		Assert.True(GameHost.Find("Leaderboard").activeInHierarchy);
		Assert.False(GameHost.Find("Title").activeInHierarchy);
		GameHost.Tap("LeaderboardBack");
		Assert.True(GameHost.Find("Title").activeInHierarchy);
		Assert.False(GameHost.Find("Leaderboard").activeInHierarchy);

		GameHost.Tap("Options");
		GameHost.Wait(1f);
		GameHost.Tap("ShowOptions");
		Assert.True(GameHost.Find("OptionsBack").activeInHierarchy);
		GameHost.Tap("OptionsBack");
		Assert.False(GameHost.Find("OptionsBack").activeInHierarchy);
		Assert.True(GameHost.Find("Title").activeInHierarchy);

		GameHost.Tap("Play");
		GameHost.Wait(8f);
		GameHost.Tap("PlayGardenAnimation");
		GameHost.Wait(1f);
		// The garden comic does not show while its level is still locked.
		Assert.False(GameHost.Find("GardenAnimationStrip").activeInHierarchy);
	}

	[Fact]
	public void TheDeveloperToolsRunOnlyWhenAskedFor()
	{
		GameHost.Start(_data);
		// Without the variable, there is no test image.
		Assert.Null(GameHost.Find("TestImage"));

		Environment.SetEnvironmentVariable("GAME_TEST_TOOLS", "1");
		try
		{
			GameHost.Start(_data);
			GameHost.Wait(6f);
			Sprite shot = GameHost.Find("TestImage").GetComponent<UnityEngine.UI.Image>().sprite;
			// The tools' capture is 170 by 300 pixels.
			Assert.Equal(170, shot.texture.width);
			Assert.Equal(300, shot.texture.height);

			GameHost.Tap("Play");
			GameHost.Wait(8f);
			GameHost.Tap("Level_001");
			GameHost.Wait(4f);
			int blobs = UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Blobs.BaseBlob>().Length;
			// With the tools on, a tap at screen point 1500, 900 adds one blob.
			GameHost.Tap(new Vector2(1500, 900));
			Assert.Equal(blobs + 1, UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Blobs.BaseBlob>().Length);
		}
		finally
		{
			// Cleared in finally, so a failed assertion does not leave the tools on for later
			// tests.
			Environment.SetEnvironmentVariable("GAME_TEST_TOOLS", null);
		}
	}

	[Fact]
	public void BuyingUnlockAllTakesTheSpecialOfferAway()
	{
		GameHost.Start(_data);
		GameHost.Tap("Options");
		GameHost.Wait(1f);
		GameHost.Tap("Shop");
		GameHost.Wait(1f);
		GameHost.Tap("Tab_Special");
		Assert.True(GameHost.Find("Store_Special").activeInHierarchy);
		GameHost.Tap("Store_SpecialBuy");
		// An unapproved purchase leaves UnlockedAll at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("UnlockedAll", 0));

		// Once StoreStandIn.Approve has been called for unlockall, the same tap sets UnlockedAll
		// to 1, hides the special tab and shows Store_undo.
		StoreStandIn.Approve("unlockall");
		GameHost.Tap("Store_SpecialBuy");
		Assert.Equal(1, PlayerPrefs.GetInt("UnlockedAll", 0));
		Assert.False(GameHost.Find("Tab_Special").activeInHierarchy);
		Assert.True(GameHost.Find("Store_undo").activeInHierarchy);
	}
}
