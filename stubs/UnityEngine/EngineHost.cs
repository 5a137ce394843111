// Stand-in for the Unity engine: the calls that the host program uses in Unity's place, to
// register scenes, prefabs and resources, and to run frames on the simulated clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Registers the builder of a scene; the order of registration gives the build index.</summary>
		public static void RegisterScene(string name, Action build) => Engine.Scenes.Add((name, build));

		/// <summary>Registers what Resources.Load answers for a path.</summary>
		public static void AddResource(string path, Object asset) => Engine.Resources[path] = asset;

		/// <summary>A new prefab: an asset that is in no scene, never awakened, and that Instantiate copies.</summary>
		public static GameObject Prefab(string name) => new GameObject(name) { _isAsset = true };

		/// <summary>Creates objects as a scene load does: Awake and OnEnable run once the action returns.</summary>
		public static void Build(Action build)
		{
			Engine.BeginLoading();
			try { build(); }
			finally { Engine.EndLoading(); }
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame() => Engine.Frame();

		/// <summary>Runs frames until the unscaled clock has moved on by the given seconds.</summary>
		public static void Run(float seconds)
		{
			float until = Time.unscaledTime + seconds - 1E-5f;
			while (Time.unscaledTime < until) Engine.Frame();
		}

		/// <summary>Sends OnApplicationPause to every active behaviour.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Engine.SceneComponents<MonoBehaviour>())
				Engine.SendMessage(mb, "OnApplicationPause", paused, true);
		}

		/// <summary>The objects of the loaded scenes, for a host that lists or finds them.</summary>
		public static IEnumerable<GameObject> Objects() => Engine.SceneObjects();

		/// <summary>Destroys every object and clears the scenes, resources and clock, as a new start does.</summary>
		public static void Reset()
		{
			Engine.Reset();
			Debug.exceptions.Clear();
			Application.quitRequested = false;
			Application.targetFrameRate = -1;
			PlayerPrefs.Reload();
		}
	}
}
