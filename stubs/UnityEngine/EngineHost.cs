// Stand-in for the Unity engine: the calls that the host program uses in Unity's place, to
// register scenes, prefabs and resources, and to run frames on the simulated clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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

		/// <summary>A finger or mouse goes down at a screen point.</summary>
		public static void Press(Vector2 screenPoint) => EventSystem.current?.Press(screenPoint);

		/// <summary>The pressed finger moves to a screen point.</summary>
		public static void Move(Vector2 screenPoint) => EventSystem.current?.Move(screenPoint);

		/// <summary>The finger lifts at a screen point.</summary>
		public static void Release(Vector2 screenPoint) => EventSystem.current?.Release(screenPoint);

		/// <summary>Types text into the input field that has the focus (the last one tapped).</summary>
		public static void Type(string text)
		{
			GameObject focused = EventSystem.current?.currentSelectedGameObject;
			if (focused != null && focused.GetComponent<InputField>() is InputField field) field.Type(text);
		}

		/// <summary>Where an object shows on the screen: a UI rectangle's centre, or a world object through the main camera.</summary>
		public static Vector2 ScreenPointOf(GameObject go)
		{
			Canvas.Layout();
			if (go.transform is RectTransform rt) return rt.TransformPoint(rt.rect.center);
			Vector3 world = go.GetComponent<Collider2D>() is Collider2D c ? c.bounds.center : go.transform.position;
			return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(world) : (Vector2)world;
		}

		/// <summary>What a renderer would show: the active UI with its texts and images, and the world's sprites.</summary>
		public static string Describe()
		{
			Canvas.Layout();
			var text = new StringBuilder();
			foreach (Canvas canvas in Engine.SceneComponents<Canvas>().Where(c => c.enabled && c.isRootCanvas).OrderBy(c => c.sortingOrder))
				DescribeUI(canvas.transform, 0, text);
			foreach (SpriteRenderer sr in Engine.SceneComponents<SpriteRenderer>().Where(r => r.enabled && r.GetComponentInParent<Canvas>() == null))
			{
				Vector3 p = sr.transform.position;
				text.AppendLine($"sprite {sr.name} at ({p.x:F2}, {p.y:F2}) colour {(Color32)sr.color}");
			}
			return text.ToString();
		}

		private static bool OffScreen(Transform t)
		{
			if (!(t is RectTransform rt) || rt.GetComponent<Canvas>() != null) return false;
			var corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			return corners[2].x < 0f || corners[0].x > Screen.width || corners[2].y < 0f || corners[0].y > Screen.height;
		}

		private static void DescribeUI(Transform t, int depth, StringBuilder text)
		{
			if (!t.gameObject.activeInHierarchy || OffScreen(t)) return;
			var parts = new List<string>();
			if (t.GetComponent<Text>() is Text label && label.enabled) parts.Add($"\"{label.text}\"");
			if (t.GetComponent<Image>() is Image image && image.enabled && image.sprite != null) parts.Add($"image {image.sprite.name}");
			if (t.GetComponent<Button>() is Button button && button.enabled) parts.Add("button");
			if (t.GetComponent<Slider>() is Slider slider && slider.enabled) parts.Add($"slider {slider.value:0.##}");
			if (t.GetComponent<InputField>() is InputField input && input.enabled) parts.Add($"input \"{input.text}\"");
			text.Append(new string(' ', depth * 2)).Append(t.name);
			if (parts.Count > 0) text.Append(": ").Append(string.Join(", ", parts));
			text.AppendLine();
			foreach (Transform child in t._children.ToArray()) DescribeUI(child, depth + 1, text);
		}

		/// <summary>The objects of the loaded scenes, for a host that lists or finds them.</summary>
		public static IEnumerable<GameObject> Objects() => Engine.SceneObjects();

		/// <summary>Destroys every object and clears the scenes, resources, clock and recorded events, as a new start does.</summary>
		public static void Reset()
		{
			Engine.Reset();
			Debug.exceptions.Clear();
			Analytics.Analytics.sent.Clear();
			Application.quitRequested = false;
			Application.targetFrameRate = -1;
			PlayerPrefs.Reload();
		}
	}
}
