using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Groups;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Host;
using LevelCreator;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The level creator: signing in, building and publishing a level, and finding it again.</summary>
public class CreatorTests : IDisposable
{
	private readonly string _data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

	public CreatorTests()
	{
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", "player-1");
		GameHost.Start(_data);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", null);
		Facebook.Unity.FB.LogOut();
		Assert.Empty(Debug.exceptions);
		Directory.Delete(_data, true);
	}

	private static void DragInto(string palette, Vector2 world) =>
		GameHost.Drag(GameHost.ScreenPointOf(palette), GameHost.ScreenPointOf(world), 0.5f);

	[Fact]
	public void APublishedLevelIsListedAndAnotherPlayerFindsAndPlaysIt()
	{
		GameHost.Tap("Create");
		GameHost.Wait(2f);
		Assert.Equal("LevelCreatorMenu", SceneManager.GetActiveScene().name);
		GameHost.Tap("Username");
		GameHost.Type("alice");
		GameHost.Tap("UsernameOk");
		GameHost.Wait(1f);
		Assert.False(GameHost.Find("UsernamePanel").activeInHierarchy);

		GameHost.Tap("NewLevel");
		GameHost.Wait(3f);
		Assert.Equal("LevelCreator", SceneManager.GetActiveScene().name);
		DragInto("DragRope", new Vector2(-4f, -1f));
		DragInto("DragGoal", new Vector2(2f, -3f));
		GameHost.Wait(1f);
		Assert.Equal(2, LevelCreatorManager.Instance.Objects.Count());

		GameHost.Tap("Test");
		GameHost.Wait(3f);
		Assert.Equal("DynamicLevel", SceneManager.GetActiveScene().name);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Goal>());
		// What a three-star test pass shows: saving and publishing.
		LevelCreatorUI.Instance.ShowSuccess();
		GameHost.Tap("LevelName");
		GameHost.Type("my level");
		GameHost.Tap("Publish");
		GameHost.Wait(3f);
		Assert.Equal("LevelCreatorMenu", SceneManager.GetActiveScene().name);
		string levelId = Manager.AWSManager.CurrentLevelObject_Private.levelId;
		Assert.NotNull(GameHost.Find(levelId));

		// Another player finds it among the newest levels and by its name, and plays it.
		Facebook.Unity.FB.LogOut();
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", "player-2");
		GameHost.Start(_data);
		GameHost.Tap("Create");
		GameHost.Wait(2f);
		GameHost.Tap("Username");
		GameHost.Type("bob");
		GameHost.Tap("UsernameOk");
		GameHost.Wait(1f);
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
		Assert.Equal("DynamicLevel", SceneManager.GetActiveScene().name);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Goal>());
		Assert.False(LevelCreatorUI.Instance.TestUIActive);
	}
}
