using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the game from the loader to a completed level. It does only the host's part
/// (scenes, frames, focus, the mouse, and the presses a player's buttons would make) and prints each
/// step. Exits with 1 if the game logged an error.
/// </summary>
public static class Program {
	public static int Main() {
		LevelUI level = Walkthrough.Play(Console.Out);
		bool ok = Host.errors == 0 && level && level.completePanel.activeSelf;
		Console.WriteLine(ok ? "Done." : "Failed: " + Host.errors + " errors logged.");
		return ok ? 0 : 1;
	}
}

public static class Walkthrough {
	static TextWriter log;

	/// <summary>Plays from the loader to the end of the level; returns the level screen.</summary>
	public static LevelUI Play(TextWriter output) {
		log = output;
		Scenes.Register();
		Host.LoadScene("Loader");
		Host.Focus(true);
		Host.RunFrames(2);
		TitleUI title = GameObject.FindObjectOfType<TitleUI>();
		Step("Loader found the expansion data; title shown with splash " + title.transform.Find("Splash").GetComponent<RawImage>().texture.name);

		// The title's play button, then the menu's item pack button.
		title.PushActiveGUI(title.mainMenu);
		Host.RunFrames(2);
		Step("Main menu shown");
		title.mainMenu.GetComponent<MainMenuUI>().PushActiveGUI(Scenes.itemPack.gameObject);
		Host.RunFrames(2);
		Step("Item pack screen shown");

		// The item pack's level button.
		Scenes.itemPack.OnLoadLevel(Scenes.Level);
		Host.RunFrames(1);
		Step("Loading screen shown: " + GameObject.FindObjectOfType<LoadingUI>().gameObject.activeSelf);
		for (int i = 0; i < 10 && SceneManager.GetActiveScene().name != Scenes.Level; i++)
			Host.RunFrames(1);
		Host.RunFrames(2);
		LevelUI level = GameObject.FindObjectOfType<LevelUI>();
		Step("Level " + level.level + " loaded: parts " + level.partsText.text + ", bonus " + level.bonusText.text + ", score " + level.scoreText.text + ", time " + level.timeText.text);

		Host.RunSeconds(20f, 0.1f);
		Step("Looked around: time " + level.timeText.text);
		Transform screw = GameObject.Find("Machine/Screw").transform;
		Tap(screw);
		Step("Screw tapped: selected " + screw.GetComponent<TouchAnim>().GetSelected());
		Drag(screw, new Vector3(-0.5f, 0.5f, 0f));
		Host.RunFrames(2);
		Step("Screw dragged off (" + screw.GetComponent<Disassemble>().GetDisassembleState() + "): score " + level.scoreText.text + ", parts " + level.partsText.text + ", time " + level.timeText.text);

		Host.RunSeconds(40f, 0.1f);
		Transform lid = GameObject.Find("Machine/Lid").transform;
		Tap(lid);
		Step("Lid tapped: selected " + lid.GetComponent<TouchAnim>().GetSelected());
		Drag(lid, new Vector3(0f, 0.8f, 0f));
		Host.RunFrames(2);
		Step("Lid slid up and off (" + lid.GetComponent<Disassemble>().GetDisassembleState() + "): score " + level.scoreText.text + ", parts " + level.partsText.text + ", time " + level.timeText.text);

		Host.RunSeconds(4f, 0.1f);
		Step("Complete panel shown: " + level.completePanel.activeSelf + ", \"" + level.completeTitleText.text + "\", score " + level.completeScoreText.text
			+ ", high score " + level.completeHighScoreText.text + ", time " + level.completeTimeText.text + ", best time " + level.completeBestTimeText.text);
		Step("Records saved: level completed " + PlayerPrefsX.GetBoolArray("LevelsCompleted", false, GameManager.numberOfLevels)[level.level]
			+ ", high score " + PlayerPrefsX.GetIntArray("HiScores", 0, GameManager.numberOfLevels)[level.level]
			+ ", best time " + PlayerPrefsX.GetFloatArray("BestTimes", Mathf.Infinity, GameManager.numberOfLevels)[level.level].ToString("0.00") + " s");
		return level;
	}

	static Vector3 ScreenPoint(Vector3 world) {
		return Camera.main.WorldToScreenPoint(world);
	}

	/// <summary>A click on the part where the camera sees it.</summary>
	static void Tap(Transform part) {
		Host.SetMousePosition(ScreenPoint(part.position));
		Host.SetMouseButton(0, true);
		Host.RunFrames(2);
		Host.SetMouseButton(0, false);
		Host.RunFrames(2);
	}

	/// <summary>Presses on the part and moves the mouse where the camera sees the point the part should go to, then lets go.</summary>
	static void Drag(Transform part, Vector3 worldOffset) {
		Vector3 start = part.position;
		Host.SetMousePosition(ScreenPoint(start));
		Host.SetMouseButton(0, true);
		Host.RunFrames(1);
		for (int i = 1; i <= 20; i++) {
			Host.SetMousePosition(ScreenPoint(start + worldOffset * i / 20f));
			Host.RunFrames(1);
		}
		Host.SetMouseButton(0, false);
		Host.RunFrames(2);
	}

	static void Step(string text) {
		log.WriteLine("[" + Time.time.ToString("00.0") + " s] " + text);
	}
}
