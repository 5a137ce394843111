// The host's part in Unity's place: it starts the game as Unity launches it, runs its frames,
// and passes on a person's taps and drags.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class GameHost
	{
		/// <summary>
		/// Launches the game: the build's scenes, then the main menu, run until it shows. A data
		/// folder, if given, is where the game keeps its data.
		/// </summary>
		public static void Start(string dataPath = null)
		{
			if (dataPath != null) Environment.SetEnvironmentVariable(Application.DataPathVariable, dataPath);
			EngineHost.Reset();
			Scenes.Register();
			SceneManager.LoadScene("MenuMain");
			Wait(1f);
		}

		public static void Wait(float seconds) => EngineHost.Run(seconds);

		/// <summary>The object of that name, an active one first.</summary>
		public static GameObject Find(string name) =>
			EngineHost.Objects().Where(go => go.name == name).OrderByDescending(go => go.activeInHierarchy).FirstOrDefault();

		public static Vector2 ScreenPointOf(string name)
		{
			GameObject go = Find(name) ?? throw new ArgumentException("Nothing is named " + name);
			return EngineHost.ScreenPointOf(go);
		}

		/// <summary>Where a world point shows on the screen.</summary>
		public static Vector2 ScreenPointOf(Vector2 world) => Camera.main.WorldToScreenPoint(world);

		public static void Tap(string name) => Tap(ScreenPointOf(name));

		public static void Tap(Vector2 screenPoint)
		{
			EngineHost.Press(screenPoint);
			EngineHost.Frame();
			EngineHost.Release(screenPoint);
			EngineHost.Frame();
		}

		/// <summary>Presses, moves in even steps over the given seconds, and lets go.</summary>
		public static void Drag(Vector2 from, Vector2 to, float seconds = 1f)
		{
			EngineHost.Press(from);
			int steps = Mathf.Max(2, Mathf.RoundToInt(seconds * Mathf.Max(Application.targetFrameRate, 30)));
			for (int i = 1; i <= steps; i++)
			{
				EngineHost.Frame();
				EngineHost.Move(Vector2.Lerp(from, to, (float)i / steps));
			}
			EngineHost.Release(to);
			EngineHost.Frame();
		}

		/// <summary>Drags a world object by an offset in world units, as pulling back a blob.</summary>
		public static void Drag(string name, Vector2 worldOffset, float seconds = 1f) =>
			Drag(Find(name) ?? throw new ArgumentException("Nothing is named " + name), worldOffset, seconds);

		public static void Drag(GameObject go, Vector2 worldOffset, float seconds = 1f) =>
			Drag(EngineHost.ScreenPointOf(go), ScreenPointOf((Vector2)go.transform.position + worldOffset), seconds);

		public static void Type(string text) => EngineHost.Type(text);

		/// <summary>Sends the app to the background, or brings it back, as a device does.</summary>
		public static void Background(bool away)
		{
			EngineHost.Pause(away);
			EngineHost.Frame();
		}

		/// <summary>What the screen shows, as text.</summary>
		public static string Screen() => "[" + SceneManager.GetActiveScene().name + "]\n" + EngineHost.Describe();
	}
}
