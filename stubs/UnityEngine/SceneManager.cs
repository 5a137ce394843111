// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by the builders
// that the host registers (EngineHost.RegisterScene); loading one destroys every object that
// DontDestroyOnLoad does not keep.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool isLoaded => IsValid();
		public bool IsValid() => !string.IsNullOrEmpty(name);
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings => Engine.Scenes.Count;

		public static Scene GetActiveScene() => new Scene
		{
			name = Engine.ActiveScene,
			buildIndex = Engine.Scenes.FindIndex(s => s.name == Engine.ActiveScene)
		};

		public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName, null);

		public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.LoadScene(sceneName, null);

		public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(NameOf(sceneBuildIndex), null);

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var operation = new AsyncOperation();
			Engine.LoadScene(sceneName, operation);
			return operation;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex));

		private static string NameOf(int index) => index >= 0 && index < Engine.Scenes.Count ? Engine.Scenes[index].name : "";
	}
}
