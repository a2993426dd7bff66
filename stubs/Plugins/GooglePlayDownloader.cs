// Stand-in for the app store's expansion-file downloader plugin: expansion files are looked up in a local
// folder (an "expansion" folder under the persistent data path); nothing can be fetched here.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader {
	internal static string publicKey;

	/// <summary>Notes the licence key.</summary>
	public static void Init(string key) {
		publicKey = key;
	}

	/// <summary>The folder that holds the expansion files (it may not exist yet).</summary>
	public static string GetExpansionFilePath() {
		return Path.Combine(Application.persistentDataPath, "expansion");
	}

	/// <summary>The path of the main expansion file (main.*.obb) in the folder, or null when there is none.</summary>
	public static string GetMainOBBPath(string expansionFilePath) {
		if (!Directory.Exists(expansionFilePath))
			return null;
		string[] files = Directory.GetFiles(expansionFilePath, "main.*.obb");
		if (files.Length == 0)
			return null;
		Array.Sort(files, StringComparer.Ordinal);
		return files[0];
	}

	/// <summary>There is no store to download from: logs that and does nothing else.</summary>
	public static void FetchOBB() {
		Debug.Log("Expansion files cannot be fetched here; place main.*.obb in " + GetExpansionFilePath());
	}
}
