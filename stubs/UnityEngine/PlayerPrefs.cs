// Stands in for the Unity engine's PlayerPrefs: ints and strings kept in a JSON file, written on every change.
// The file is PlayerPrefs.path: env var UNITY_PLAYERPREFS, else PlayerPrefs.json in the working directory.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string m_Path = System.Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.json";

		static PlayerPrefs() { Load(); }
		// Setting the path reads that file.
		public static string path { get { return m_Path; } set { m_Path = value; Load(); } }

		static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(m_Path)) return;
			foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(m_Path)))
				values[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? (object)kv.Value.GetInt32() : kv.Value.GetString();
		}
		static void Save() { File.WriteAllText(m_Path, JsonSerializer.Serialize(values)); }

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static void SetString(string key, string value) { values[key] = value; Save(); }
		public static void DeleteKey(string key) { values.Remove(key); Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }
	}
}
