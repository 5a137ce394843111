// Stand-in for the Unity engine (UnityEngine): rendering, animation and sound components keep
// their state only; there is no renderer and no sound device. Art is blank placeholder art:
// textures hold real pixels, sprites and materials are plain records.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		private Color32[] _pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			_pixels = new Color32[width * height];
		}

		public TextureFormat format { get; private set; }

		private int BytesPerPixel => format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4;

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
		}

		public Color[] GetPixels() => _pixels.Select(p => (Color)p).ToArray();

		/// <summary>
		/// Takes an array of any length as the new pixels, with no size check; Unity requires at
		/// least width × height colours.
		/// </summary>
		public void SetPixels(Color[] colors) => _pixels = colors.Select(c => (Color32)c).ToArray();

		/// <summary>
		/// Does nothing here, since there is no GPU copy; Unity uploads the pixel changes to the
		/// GPU.
		/// </summary>
		public void Apply() { }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			_pixels = new Color32[width * height];
			return true;
		}

		/// <summary>Reads from the screen, which has no renderer behind it: the pixels read are blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, Color.clear);
		}

		public byte[] GetRawTextureData()
		{
			int bpp = BytesPerPixel;
			var data = new byte[_pixels.Length * bpp];
			for (int i = 0; i < _pixels.Length; i++)
			{
				Color32 p = _pixels[i];
				byte[] channels = bpp == 1 ? new[] { p.a } : bpp == 3 ? new[] { p.r, p.g, p.b } :
					format == TextureFormat.ARGB32 ? new[] { p.a, p.r, p.g, p.b } : new[] { p.r, p.g, p.b, p.a };
				Array.Copy(channels, 0, data, i * bpp, bpp);
			}
			return data;
		}

		public void LoadRawTextureData(byte[] data)
		{
			int bpp = BytesPerPixel;
			if (data.Length < _pixels.Length * bpp) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
			for (int i = 0; i < _pixels.Length; i++)
			{
				int o = i * bpp;
				_pixels[i] = bpp == 1 ? new Color32(255, 255, 255, data[o]) : bpp == 3 ? new Color32(data[o], data[o + 1], data[o + 2], 255) :
					format == TextureFormat.ARGB32 ? new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]) :
					new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
			}
		}

		/// <summary>Loads an image file; with no image codec here, only the stand-in's own raw form (width, height, RGBA) is read.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 8) return false;
			int w = BitConverter.ToInt32(data, 0), h = BitConverter.ToInt32(data, 4);
			if (w <= 0 || h <= 0 || data.Length < 8 + w * h * 4) return false;
			width = w;
			height = h;
			format = TextureFormat.RGBA32;
			_pixels = new Color32[w * h];
			LoadRawTextureData(data.Skip(8).ToArray());
			return true;
		}

		/// <summary>Encodes the pixels in the stand-in's own raw form, which LoadImage reads back.</summary>
		public byte[] EncodeToPNG()
		{
			TextureFormat old = format;
			format = TextureFormat.RGBA32;
			byte[] raw = GetRawTextureData();
			format = old;
			return BitConverter.GetBytes(width).Concat(BitConverter.GetBytes(height)).Concat(raw).ToArray();
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public Bounds bounds => new Bounds(
			new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite
		{
			texture = texture,
			rect = rect,
			pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
			pixelsPerUnit = pixelsPerUnit,
			name = texture != null ? texture.name : ""
		};
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with the name asked for; Unity gives null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_properties = new Dictionary<string, object>(source._properties);
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		public void SetFloat(string name, float value) => _properties[name] = value;
		public void SetTexture(string name, Texture value) => _properties[name] = value;
		public Texture GetTexture(string name) => _properties.TryGetValue(name, out object v) ? v as Texture : null;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
		public int[] triangles { get; set; } = Array.Empty<int>();
		public Vector2[] uv { get; set; } = Array.Empty<Vector2>();
		public Color[] colors { get; set; } = Array.Empty<Color>();
		public Color32[] colors32 { get => colors.Select(c => (Color32)c).ToArray(); set => colors = value.Select(c => (Color)c).ToArray(); }

	}

	public class MeshFilter : Component
	{
		private Mesh _mesh;
		private bool _ownMesh;

		public Mesh sharedMesh { get => _mesh; set { _mesh = value; _ownMesh = false; } }

		/// <summary>The filter's own copy of its mesh, made on first use as Unity does.</summary>
		public Mesh mesh
		{
			get
			{
				if (_mesh != null && !_ownMesh)
				{
					_mesh = new Mesh { vertices = (Vector3[])_mesh.vertices.Clone(), triangles = (int[])_mesh.triangles.Clone(), uv = (Vector2[])_mesh.uv.Clone(), colors = (Color[])_mesh.colors.Clone(), name = _mesh.name };
					_ownMesh = true;
				}
				return _mesh;
			}
			set { _mesh = value; _ownMesh = true; }
		}
	}

	public class Renderer : Component
	{
		private Material _material;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material sharedMaterial { get => _material; set => _material = value; }

		/// <summary>The renderer's own copy of its material, made on first use as Unity does.</summary>
		public Material material
		{
			get
			{
				if (_material != null && !_ownMaterial) { _material = new Material(_material); _ownMaterial = true; }
				return _material;
			}
			set { _material = value; _ownMaterial = false; }
		}

		private bool _ownMaterial;

	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }

		public Bounds bounds
		{
			get
			{
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = sprite.bounds;
				Vector3 scale = transform.lossyScale;
				Vector3 centre = transform.TransformPoint(local.center);
				Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), 1f));
				float angle = transform.eulerAngles.z * Mathf.Deg2Rad, c = Mathf.Abs(Mathf.Cos(angle)), s = Mathf.Abs(Mathf.Sin(angle));
				return new Bounds(centre, new Vector3(size.x * c + size.y * s, size.x * s + size.y * c, 0f));
			}
		}
	}

	public class LineRenderer : Renderer
	{
		private List<Vector3> _positions = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

		public bool useWorldSpace { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public void SetVertexCount(int count)
		{
			while (_positions.Count < count) _positions.Add(Vector3.zero);
			if (_positions.Count > count) _positions.RemoveRange(count, _positions.Count - count);
		}

		/// <summary>
		/// Both widths are ignored here; Unity's SetWidth sets the line's start and end widths.
		/// </summary>
		public void SetWidth(float start, float end) { }
		public void SetPosition(int index, Vector3 position) => _positions[index] = position;
		public void SetPositions(Vector3[] positions) { _positions = positions.ToList(); }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>A silent placeholder clip of the given length.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / Mathf.Max(1, frequency) };
	}

	public class AudioSource : Behaviour
	{
		private float _startedAt = float.NegativeInfinity;

		/// <summary>Every clip any AudioSource has started, newest last: what a listener would have heard.</summary>
		public static readonly List<AudioClip> played = new List<AudioClip>();

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }

		public bool isPlaying =>
			clip != null && _playing && (loop || Time.unscaledTime - _startedAt < clip.length);

		private bool _playing;

		public void Play()
		{
			if (clip == null) return;
			_playing = true;
			_startedAt = Time.unscaledTime;
			if (!mute) played.Add(clip);
		}

		public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);

		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			if (oneShot != null && !mute) played.Add(oneShot);
		}

		public void Stop() => _playing = false;
	}

	public class AnimationEvent
	{
		public string functionName;
		public float time;
		public int intParameter;
	}

	/// <summary>An animator controller: the states the host registers, with their length and events.</summary>
	public class RuntimeAnimatorController : Object
	{
		internal sealed class State
		{
			public float Length;
			public bool Loop;
			public string Next;
			public AnimationEvent[] Events;
		}

		internal readonly Dictionary<string, State> _states = new Dictionary<string, State>();

		/// <summary>Adds a state; at its end it loops, goes on to <paramref name="next"/>, or holds its last frame.</summary>
		public void AddState(string name, float length, bool loop = false, string next = null, params AnimationEvent[] events) =>
			_states[name] = new State { Length = Mathf.Max(length, 1E-4f), Loop = loop, Next = next, Events = events };
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		private string _state;
		private float _time;
		private bool _stopped;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		/// <summary>The state playing now, or null.</summary>
		public string currentState => _stopped ? null : _state;

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (!float.IsNegativeInfinity(normalizedTime) || _state != stateName)
			{
				_state = stateName;
				_time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * Length(stateName);
			}
			_stopped = false;
		}

		public void Stop() => _stopped = true;

		public void SetFloat(string name, float value) => _floats[name] = value;

		private RuntimeAnimatorController.State Find(string state) =>
			runtimeAnimatorController != null && state != null && runtimeAnimatorController._states.TryGetValue(state, out var s) ? s : null;

		private float Length(string state) => Find(state)?.Length ?? 1f;

		/// <summary>Advances the state and sends the animation events its time passes, by name, to the Animator's GameObject.</summary>
		internal void Advance()
		{
			if (_stopped || _state == null || !enabled) return;
			RuntimeAnimatorController.State state = Find(_state);
			if (state == null) return;
			float dt = Time.deltaTime * speed;
			float from = _time, to = _time + dt;
			string playing = _state;
			foreach (AnimationEvent e in state.Events.OrderBy(e => e.time))
			{
				if (!(e.time >= from && e.time <= to) && !(from == 0f && e.time == 0f && to > 0f)) continue;
				if (e.time == from && from > 0f) continue;
				foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
					Engine.SendMessage(mb, e.functionName, e.intParameter, true);
				if (_state != playing || _stopped) return;
			}
			_time = to;
			if (_time < state.Length) return;
			if (state.Loop) _time %= state.Length;
			else if (state.Next != null) { _state = state.Next; _time = 0f; }
			else _time = state.Length;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main => Engine.SceneComponents<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

		public float orthographicSize { get; set; } = 5f;
		public float aspect => (float)Screen.width / Screen.height;

		/// <summary>
		/// Always maps as an orthographic camera of orthographicSize; Unity uses whichever
		/// projection the camera is set to.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
				(position.y / Screen.height - 0.5f) * 2f * orthographicSize, position.z);
			Vector3 world = transform.TransformPoint(new Vector3(local.x, local.y, 0f));
			world.z = transform.position.z + position.z;
			return world;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			return new Vector3((local.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
				(local.y / (2f * orthographicSize) + 0.5f) * Screen.height, position.z - transform.position.z);
		}

	}

	public static class Input
	{
		/// <summary>
		/// Settable here so the host can feed in a pointer position; in Unity it is read-only and
		/// follows the real mouse.
		/// </summary>
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
	}
}
