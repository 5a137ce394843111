using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Host;
using LevelCreator;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The level creator: signing in, building and publishing a level, and what players do with it.</summary>
public class CreatorTests : IDisposable
{
	private readonly string _data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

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
		Facebook.Unity.FB.LogOut();
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ID", facebookId);
		GameHost.Start(_data);
		GameHost.Tap("Create");
		GameHost.Wait(2f);
		Assert.Equal("LevelCreatorMenu", SceneManager.GetActiveScene().name);
		GameHost.Tap("Username");
		GameHost.Type(username);
		GameHost.Tap("UsernameOk");
		GameHost.Wait(1f);
		Assert.False(GameHost.Find("UsernamePanel").activeInHierarchy);
	}

	private static void DragInto(string palette, Vector2 world) =>
		GameHost.Drag(GameHost.ScreenPointOf(palette), GameHost.ScreenPointOf(world), 0.5f);

	/// <summary>Builds a level of a rope and a paint can in the editor, tests it and publishes it; returns its id.</summary>
	private static string PublishLevel(string name)
	{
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
		GameHost.Type(name);
		GameHost.Tap("Publish");
		GameHost.Wait(3f);
		Assert.Equal("LevelCreatorMenu", SceneManager.GetActiveScene().name);
		return Manager.AWSManager.CurrentLevelObject_Private.levelId;
	}

	[Fact]
	public void APublishedLevelIsListedAndAnotherPlayerFindsPlaysAndRatesIt()
	{
		SignIn("player-1", "alice");
		string levelId = PublishLevel("my level");
		Assert.NotNull(GameHost.Find(levelId));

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
		Assert.Equal("DynamicLevel", SceneManager.GetActiveScene().name);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Goal>());
		Assert.False(LevelCreatorUI.Instance.TestUIActive);

		// Back in the creator menu, a second rating by the same player replaces the first.
		GameHost.Tap("PauseButton");
		GameHost.Wait(3f);
		GameHost.Tap("PauseMenu");
		GameHost.Wait(4f);
		Assert.Equal("LevelCreatorMenu", SceneManager.GetActiveScene().name);
		foreach (string stars in new[] { "Rate4", "Rate5" })
		{
			Manager.MainMenu.ShowRatingPanel(Manager.AWSManager.CurrentLevelObject_Public, true);
			GameHost.Tap(stars);
			GameHost.Tap("SubmitRating");
			GameHost.Wait(1f);
		}
		GameHost.Tap("Newest");
		GameHost.Wait(1f);
		LevelCreationData rated = LevelCreatorMenu.Instance.DiscoverLevels.Single(l => l.levelId == levelId);
		Assert.Equal(0, rated.countR4);
		Assert.Equal(1, rated.countR5);
	}

	[Fact]
	public void AnAuthorDeletesTheirLevel()
	{
		SignIn("player-1", "alice");
		string levelId = PublishLevel("short lived");
		GameHost.Tap("Delete");
		GameHost.Wait(1f);
		Assert.Null(GameHost.Find(levelId));

		GameHost.Tap("MyLevelsTab");
		GameHost.Wait(1f);
		Assert.Empty(LevelCreatorMenu.Instance.CreateLevels);
		SignIn("player-2", "bob");
		GameHost.Tap("Newest");
		GameHost.Wait(1f);
		Assert.Empty(LevelCreatorMenu.Instance.DiscoverLevels);
	}

	[Fact]
	public void UndoInTheEditorTakesBackTheLastEdit()
	{
		SignIn("player-1", "alice");
		GameHost.Tap("NewLevel");
		GameHost.Wait(3f);
		DragInto("DragGoal", new Vector2(2f, -3f));
		GameHost.Wait(1f);
		Transform goal = UnityEngine.Object.FindObjectOfType<Goal>().transform;
		Assert.Equal(goal.gameObject, LevelCreatorManager.Instance.SelectedObject);

		GameHost.Tap("Invert");
		Assert.Equal(180f, goal.localEulerAngles.y, 3);
		GameHost.Tap("Undo");
		Assert.Equal(0f, goal.localEulerAngles.y, 3);
	}
}
