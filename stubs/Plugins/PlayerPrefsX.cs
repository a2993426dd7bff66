// Stand-in for the preferences array helper plugin: bools and int, float and bool arrays kept in PlayerPrefs.
// Bools are stored as ints (1/0); arrays as strings of comma-separated invariant-culture values
// (bool arrays as a string of '1'/'0' characters).
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX {
	public static void SetBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static bool GetBool(string key, bool defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	public static void SetIntArray(string key, int[] array) {
		string[] parts = new string[array.Length];
		for (int i = 0; i < array.Length; i++)
			parts[i] = array[i].ToString(CultureInfo.InvariantCulture);
		PlayerPrefs.SetString(key, string.Join(",", parts));
	}

	/// <summary>The stored array, or an empty one when the key holds none.</summary>
	public static int[] GetIntArray(string key) {
		string stored = PlayerPrefs.GetString(key, null);
		if (stored == null)
			return new int[0];
		return ParseIntArray(stored);
	}

	/// <summary>The stored array, or one of defaultSize elements set to defaultValue when the key holds none.</summary>
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize) {
		string stored = PlayerPrefs.GetString(key, null);
		if (stored == null)
			return Filled(defaultValue, defaultSize);
		return ParseIntArray(stored);
	}

	public static void SetFloatArray(string key, float[] array) {
		string[] parts = new string[array.Length];
		for (int i = 0; i < array.Length; i++)
			parts[i] = array[i].ToString("R", CultureInfo.InvariantCulture);
		PlayerPrefs.SetString(key, string.Join(",", parts));
	}

	/// <summary>The stored array, or one of defaultSize elements set to defaultValue when the key holds none.</summary>
	public static float[] GetFloatArray(string key, float defaultValue, int defaultSize) {
		string stored = PlayerPrefs.GetString(key, null);
		if (stored == null)
			return Filled(defaultValue, defaultSize);
		string[] parts = Split(stored);
		float[] array = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
			array[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
		return array;
	}

	public static void SetBoolArray(string key, bool[] array) {
		char[] chars = new char[array.Length];
		for (int i = 0; i < array.Length; i++)
			chars[i] = array[i] ? '1' : '0';
		PlayerPrefs.SetString(key, new string(chars));
	}

	/// <summary>The stored array, or one of defaultSize elements set to defaultValue when the key holds none.</summary>
	public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize) {
		string stored = PlayerPrefs.GetString(key, null);
		if (stored == null)
			return Filled(defaultValue, defaultSize);
		bool[] array = new bool[stored.Length];
		for (int i = 0; i < stored.Length; i++)
			array[i] = stored[i] == '1';
		return array;
	}

	static int[] ParseIntArray(string stored) {
		string[] parts = Split(stored);
		int[] array = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
			array[i] = int.Parse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture);
		return array;
	}

	static string[] Split(string stored) {
		return stored.Length == 0 ? new string[0] : stored.Split(',');
	}

	static T[] Filled<T>(T value, int size) {
		T[] array = new T[size];
		Array.Fill(array, value);
		return array;
	}
}
