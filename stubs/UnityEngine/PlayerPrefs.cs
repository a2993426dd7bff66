// Stand-in for the engine's PlayerPrefs: an in-memory store of ints, floats and strings keyed by name,
// kept for the life of the process. A key holds one value of one type; asking it as another type gives the default.
using System.Collections.Generic;

namespace UnityEngine {
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) {
			return values.ContainsKey(key);
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue) {
			object value;
			return values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
		}

		public static float GetFloat(string key) {
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue) {
			object value;
			return values.TryGetValue(key, out value) && value is float f ? f : defaultValue;
		}

		public static string GetString(string key) {
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue) {
			object value;
			return values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value) {
			values[key] = value;
		}

		public static void SetFloat(string key, float value) {
			values[key] = value;
		}

		public static void SetString(string key, string value) {
			values[key] = value;
		}

		public static void DeleteKey(string key) {
			values.Remove(key);
		}

		public static void DeleteAll() {
			values.Clear();
		}

		/// <summary>The store lives for the process; there is nothing to write.</summary>
		public static void Save() {
		}
	}
}
