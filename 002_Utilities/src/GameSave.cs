/*
 * Serializable container for player progress and settings. Arrays start empty rather than null,
 * and several ints use -1 as an unset marker so that code reading them can tell a real choice
 * apart from a default.
 */
using UnityEngine;

[System.Serializable]
public class GameSave
{
	/// <summary>
	/// Per-level tables; an empty array holds no entries until something assigns a larger one.
	/// </summary>
	public int[] hiScores = new int[0];
	public float[] bestTimes = new float[0];
	public bool[] levelsCompleted = new bool[0];
	public bool soundOn = true;
	public bool guideDots3d = true;
	public bool showCameraLookHelp = true;
	public bool focusOnSelected = true;
	public int graphicsQuality = 2; //0 = fastest, 1 = fast, 2 = good, 3 = beautiful
	public float slowMotion = 0.05f; //0.5 = half speed
	public bool fullScreen = true;
	public float movementSpeed = 0.05f;
	public int touchPadMovement = -1; //-1 = not set
	public int toolGripMode = -1; //-1 = not set
	public int viewingMode3d = 0; //-1 = not set, 0 = cardboard, 1 = full screen
	
	public int customAntialiasing = 1;
	public int customMSAA = 2;
	public int customSSAO = 1;
	public int customBloom = 1;
	public int customHDRToneMapping = 1;
	public int customAutoExposure;
	
	/// <summary>
	/// Starts as an empty array, like the other per-entry lists.
	/// </summary>
	public int[] weaponButtons = new int[0];
}
