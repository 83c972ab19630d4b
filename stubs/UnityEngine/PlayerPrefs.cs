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

		// Setting the path reads that file.
		public static string path { get { return m_Path; } set { m_Path = value; Load(); } }

		public static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(m_Path)) return;
			foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(m_Path)))
				values[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? (object)kv.Value.GetInt32() : kv.Value.GetString();
		}
		static Dictionary<string, object> Values { get { if (values == null) Load(); return values; } }
		public static void Save() { File.WriteAllText(m_Path, JsonSerializer.Serialize(Values)); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}
}
