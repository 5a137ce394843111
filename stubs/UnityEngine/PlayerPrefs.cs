// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, a key/value store kept in a file in
// the data folder (Application.persistentDataPath).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> _values;
		private static string _loadedFrom;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		private static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (_values == null || _loadedFrom != path)
				{
					_loadedFrom = path;
					_values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
						: new Dictionary<string, string>();
				}
				return _values;
			}
		}

		internal static void Reload() => _values = null;

		private static void Set(string key, char type, string value)
		{
			Values[key] = type + value;
			// Every set writes the whole store to the file at once in this stub; Unity keeps
			// changes in memory until Save is called or the application quits.
			Save();
		}

		private static string Get(string key, char type) =>
			Values.TryGetValue(key, out string stored) && stored.Length > 0 && stored[0] == type ? stored.Substring(1) : null;

		public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, 's', value ?? "");

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}
}
