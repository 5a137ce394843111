// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by the builders
// that the host registers (EngineHost.RegisterScene); loading one destroys every object that
// DontDestroyOnLoad does not keep.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{

		public static Scene GetActiveScene() => new Scene
		{
			name = Engine.ActiveScene,
			buildIndex = Engine.Scenes.FindIndex(s => s.name == Engine.ActiveScene)
		};

		public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName, null);

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var operation = new AsyncOperation();
			Engine.LoadScene(sceneName, operation);
			return operation;
		}

	}
}
