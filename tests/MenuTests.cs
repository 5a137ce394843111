using System;
using System.IO;
using Assets.Scripts.Managers;
using Facebook.Unity;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The title screen's other jobs: signing in for the creator, sharing, and the store's special offer.</summary>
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
	public void SharingTheGamePostsToFacebook()
	{
		GameHost.Start(_data);
		int shares = FB.shares.Count;
		GameHost.Tap("Options");
		GameHost.Wait(1f);
		GameHost.Tap("Facebook");
		Assert.Equal(shares + 1, FB.shares.Count);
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
		Assert.Equal(0, PlayerPrefs.GetInt("UnlockedAll", 0));

		StoreStandIn.Approve("unlockall");
		GameHost.Tap("Store_SpecialBuy");
		Assert.Equal(1, PlayerPrefs.GetInt("UnlockedAll", 0));
		Assert.False(GameHost.Find("Tab_Special").activeInHierarchy);
		Assert.True(GameHost.Find("Store_undo").activeInHierarchy);
	}
}
