// Stand-in for the Unity engine (UnityEngine): Time on a simulated clock, Application, Debug,
// Screen, QualitySettings, SystemInfo, LayerMask, Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void ResetClock()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = fixedTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Application
	{
		/// <summary>The environment variable that chooses the data folder.</summary>
		public const string DataPathVariable = "GAME_DATA_PATH";

		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Fixed values here: the stub is never the editor and is always playing, whereas Unity
		/// reports the real state.
		/// </summary>
		public static bool isEditor => false;
		public static bool isPlaying => true;

		public static string persistentDataPath
		{
			get
			{
				// The folder comes from the environment variable, or else a folder under the temp
				// path, and is created on every read; Unity gives a fixed folder chosen by the
				// platform.
				string path = Environment.GetEnvironmentVariable(DataPathVariable);
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>Set when the game asks to quit; the host ends its loop.</summary>
		public static bool quitRequested { get; internal set; }

	}

	public static class Debug
	{
		/// <summary>Debug.Log and LogWarning print only when this is on; errors always print.</summary>
		public static bool verbose = Environment.GetEnvironmentVariable("GAME_VERBOSE") == "1";

		/// <summary>Every exception logged since the engine was reset.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static void Log(object message) { if (verbose) Console.Error.WriteLine(message); }
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) { if (verbose) Console.Error.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

		public static void LogException(Exception exception)
		{
			exceptions.Add(exception);
			Console.Error.WriteLine("Exception: " + exception);
		}

	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Host";
		public static string deviceUniqueIdentifier => "host-device";
	}

	[Serializable]
	public struct LayerMask
	{
		/// <summary>The layers the game names, at Unity's built-in and user layer numbers.</summary>
		private static readonly string[] Names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Blobs", "BlobOnRope", "BlobsInBlender", "Ropes", "Conveyor", "Obstacle", "DeathObstacle", "Balloons",
			"InfluenceRegion", "Stars", "Path"
		};

		[SerializeField] private int m_Mask;

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	public static class Resources
	{
		public static Object Load(string path) => Engine.Resources.TryGetValue(path, out Object found) ? found : null;
		public static Object Load(string path, Type systemTypeInstance) => Load(path) is Object o && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public class TextAsset : Object
	{
		private readonly byte[] _bytes;

		public TextAsset() : this(Array.Empty<byte>()) { }
		public TextAsset(byte[] bytes) { _bytes = bytes ?? Array.Empty<byte>(); }

		public string text => Encoding.UTF8.GetString(_bytes);
		public byte[] bytes => _bytes;
		public override string ToString() => text;
	}

}

namespace UnityEngine
{
	/// <summary>A web request. There is no network here: every request answers an error.</summary>
	public class WWW : CustomYieldInstruction
	{
		public WWW(string url) { }

		public string error { get; } = "Cannot resolve destination host";
		public override bool keepWaiting => false;
	}
}
