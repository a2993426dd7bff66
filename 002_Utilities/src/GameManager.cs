/*
 * Tracks one level's progress (remaining parts, vertex-count score, running timer, bomb and hint
 * use) and stores per-level records and player settings in PlayerPrefs. A single instance is built
 * when the class is first used; its constructor loads every saved value. The calling order is:
 * OnLoadLevel counts the scene's assembled parts, then OnDisassemble events count them down until
 * CompleteLevel records the results. OnDestroyLevel stops further counting until the next load.
 * The settings getters read the in-memory save object, and most setters write a value to
 * PlayerPrefs only when it changes.
 */
using UnityEngine;

public class GameManager {
	public static int numberOfLevels = 51;
	public static string twitterConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
	public static string twitterConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
	/// <summary>
	/// Starts at 1, so IsLevelCompleted is false until OnLoadLevel recounts the parts.
	/// </summary>
	private int totalParts = 1;
	private int level;
	private int score;
	private float time;
	/// <summary>
	/// The timer reads Time.time minus this base while running. When paused, the elapsed seconds
	/// stay in time.
	/// </summary>
	private float baseTime = Time.time;
	private int bonusParts;
	private float endTime;
	private int outOfBoundParts;
	private GameSave save = new GameSave();
	private string saveFilePath;
	private bool timerEnable;
	private bool usedBomb;
	private bool usedHint;
	private bool demoMode;
	private int lastMin;
	private int lastSec;
	/// <summary>
	/// While true, OnDisassemble ignores events, so parts torn down with a level do not add score
	/// or complete it.
	/// </summary>
	private bool levelDestroyed = true;
	private string lastTimeStr = "00:00";

	// Singleton
	private GameManager() {
		if (Instance != null)
			Debug.Log("this a singleton class, use MySingletonInstance.GetInstance() instead");
		
		save.hiScores = PlayerPrefsX.GetIntArray("HiScores", 0, numberOfLevels);
		save.bestTimes = PlayerPrefsX.GetFloatArray("BestTimes", Mathf.Infinity, numberOfLevels);
		save.levelsCompleted = PlayerPrefsX.GetBoolArray("LevelsCompleted", false, numberOfLevels);
		save.soundOn = PlayerPrefsX.GetBool("SoundOn", true);
		save.viewingMode3d = PlayerPrefs.GetInt("ViewingMode3D", 0);
		save.guideDots3d = PlayerPrefsX.GetBool("GuideDots3D", true);
		save.showCameraLookHelp = PlayerPrefsX.GetBool("ShowCameraLookHelp", true);
		save.focusOnSelected = PlayerPrefsX.GetBool("FocusOnSelected", true);
		save.graphicsQuality = PlayerPrefs.GetInt("GraphicsQuality", 1);
		save.slowMotion = PlayerPrefs.GetFloat("SlowMotion", 0.05f);
		save.movementSpeed = PlayerPrefs.GetFloat("MovementSpeed", 0.5f);
		save.customAntialiasing = PlayerPrefs.GetInt("CustomAntialiasing", 1);
		save.customMSAA = PlayerPrefs.GetInt("CustomMSAA", 2);
		save.customSSAO = PlayerPrefs.GetInt("CustomSSAO", 1);
		save.customAutoExposure = PlayerPrefs.GetInt("CustomAutoExposure", 0);
		save.customBloom = PlayerPrefs.GetInt("CustomBloom", 1);
		save.customHDRToneMapping = PlayerPrefs.GetInt("CustomHDRToneMapping", 1);
		save.weaponButtons = PlayerPrefsX.GetIntArray("WeaponButtons");
		
		// Stored arrays of another length are copied into fresh arrays of numberOfLevels entries.
		// For example, 48 saved hi scores give a 51-entry array whose last 3 scores are 0.
		if (save.hiScores.Length != numberOfLevels){
			int[] newArray = new int[numberOfLevels];
			System.Array.Copy(save.hiScores, newArray, save.hiScores.Length);
			save.hiScores = newArray;
		}
		// New best-time slots are filled with Infinity before the copy, because Infinity marks a
		// level with no recorded time.
		if (save.bestTimes.Length != numberOfLevels){
			float[] newArrayFloat = new float[numberOfLevels];
			for (int i = 0; i < newArrayFloat.Length; i++){
				newArrayFloat[i] = Mathf.Infinity;
			}			
			System.Array.Copy(save.bestTimes, newArrayFloat, save.bestTimes.Length);
			save.bestTimes = newArrayFloat;
		}
		if (save.levelsCompleted.Length != numberOfLevels){
			bool[] newArrayBool = new bool[numberOfLevels];
			System.Array.Copy(save.levelsCompleted, newArrayBool, save.levelsCompleted.Length);
			save.levelsCompleted = newArrayBool;
		}
	}
	private static GameManager Instance = new GameManager();

	public static GameManager GetInstance() {
		return Instance;
	}
	
	public void EnableTimer(bool enable) {
		if (IsLevelCompleted())
			return;
		
		// An on-to-off change keeps the time measured so far, and an off-to-on change rebases the
		// clock so it goes on from that time. Repeated enables while it is running keep the base.
		if (timerEnable && !enable) {
			time = Time.time - baseTime;
		}
		// Example: disabling at Time.time 10 with base 4 stores time 6. Enabling again at 20 sets
		// the base to 14, so the clock resumes at 6.
		if (!timerEnable && enable) {
			baseTime = Time.time - time;
		}
		timerEnable = enable;
	}
	
	public void OnLoadLevel(int levelNo) {
		timerEnable = false;
		level = levelNo;
		baseTime = Time.time;
		time = 0.0f;
		score = 0;
		totalParts = 0;
		bonusParts = 0;
		outOfBoundParts = 0;
		usedBomb = false;
		usedHint = false;
		levelDestroyed = false;
		
		// Only parts still assembled at load time are counted. Optional parts go to bonusParts,
		// and required ones go to totalParts unless marked doNotCount.
		Disassemble[] disassembles = Object.FindObjectsOfType(typeof(Disassemble)) as Disassemble[];
		foreach (Disassemble dis in disassembles) {
			if (dis.GetDisassembleState() == DisassembleState.Assembled) {
				if (!dis.gameObject.activeSelf) {
					Debug.LogError(dis.gameObject + " is inactive " + dis.gameObject.activeSelf);
				}
				if (dis.isOptional)
					bonusParts++; 
				else if (!dis.doNotCount){
					totalParts++;
					dis.SetAssembleCounted();
				}
			}
		}
	}
	
	public void OnDestroyLevel() {
		levelDestroyed = true;
	}
	
	public void OnDisassemble(Disassemble dis) {
		if (levelDestroyed) {
			return;
		}
		
		// The score adds the vertex count of every mesh under the part, including child meshes.
		MeshFilter[] meshFilters = dis.GetComponentsInChildren<MeshFilter>();
		
		if (dis.isExploded) {
			usedBomb = true;
		}
		
		if (!dis.doNotCount) {
			foreach (MeshFilter meshFlt in meshFilters) {
				if (meshFlt && meshFlt.sharedMesh)
					score += meshFlt.sharedMesh.vertexCount;
			}
			if (dis.isOptional) {
				bonusParts--;
				dis.SetDisassembleCounted();
				// An optional part completes the level only when no required or bonus parts
				// remain. A required part completes it as soon as totalParts reaches 0, even with
				// bonus parts left.
				if (totalParts == 0 && bonusParts == 0) {
					CompleteLevel();	
				}
			} else {
				totalParts--;
				dis.SetDisassembleCounted();
				if (totalParts == 0) {
					CompleteLevel();	
				}
			}		
		}
		
		// Exploded parts are left out of the "part" stat but still count toward score and
		// completion.
		if (!dis.isExploded) {
			AchievementManager.Instance.IncrementStat("part", 1);
		}
	}
	
	public void OnOutOfBounds(Disassemble dis) {
		// Only parts not yet disassembled count. The 11th such part marks the level as bombed,
		// which zeroes the score and blocks records.
		if (!dis.GetDisassembled()) {
			outOfBoundParts++;
			if (outOfBoundParts > 10) {
				usedBomb = true;
			}
		}
	}
	
	public bool IsLevelCompleted() {
		return (totalParts == 0);
	}
	
	public bool HasLevelBeenCompleted() {
		return HasLevelBeenCompleted(level);
	}
	
	public bool HasLevelBeenCompleted(int levelNo) {
		return save.levelsCompleted[levelNo];
	}
	
	public bool AreAllLevelsCompleted() {
		bool all = true;
		foreach (bool completed in save.levelsCompleted) {
			if (!completed) {
				return false;
			}
		}
		return all;
	}
	
	/// <summary>
	/// Packs below 9 map to levels 3*(packNo-1) to +2, and later packs to 3*packNo to +2. For
	/// example, pack 2 is levels 3 to 5 and pack 9 is levels 27 to 29. Pack 1 also needs levels 24
	/// to 26.
	/// </summary>
	public bool IsItemPackCompleted(int packNo) {
		bool completed = false;
		if (packNo < 9) { // 3 items packs
			completed = HasLevelBeenCompleted(3*(packNo-1)) 
				&& HasLevelBeenCompleted(3*(packNo-1) + 1)
				&& HasLevelBeenCompleted(3*(packNo-1) + 2);
		} else {
			completed = HasLevelBeenCompleted(3*packNo) 
				&& HasLevelBeenCompleted(3*packNo + 1)
				&& HasLevelBeenCompleted(3*packNo + 2);		
		}
		
		if (packNo == 1) {
			completed = completed && HasLevelBeenCompleted(24) 
				&& HasLevelBeenCompleted(25)
				&& HasLevelBeenCompleted(26);		
		}
		return completed;
	}
	
	public int GetScore() {
		// Any bomb or hint use shows a score of 0. The raw score is still what CompleteLevel sends
		// to the leaderboard.
		if (usedBomb || usedHint) {
			return 0;
		} 
		return score;
	}

	public int GetParts() {
		return totalParts;
	}
	
	public int GetBonusParts() {
		return bonusParts;
	}
	
	/// <summary>
	/// While running, this refreshes the stored time. When paused, it returns the time frozen by
	/// EnableTimer or reset by OnLoadLevel.
	/// </summary>
	public float GetTime() {
		if (timerEnable) {
			time = Time.time - baseTime;
		}
		return time;
	}
	
	public int GetHiScore() {
		return save.hiScores[level];
	}
	
	public float GetBestTime() {
		return save.bestTimes[level];
	}

	public string GetBestTimeString() {
		if (save.bestTimes[level] == Mathf.Infinity) {
			return "--:--.--";
		}
		// Example: 75.5 seconds gives 1 minute and 15.50 seconds, formatted as "01:15.50".
		int min = (int)(save.bestTimes[level]/60);
		float sec = save.bestTimes[level] % 60;
		return string.Format("{0:00}:{1:00.00}", 
		                     min, sec);
	}
	
	public string GetTimeString() {
		if (usedBomb || usedHint) {
			return "--:--.--";
		}
		if (timerEnable) {
			time = Time.time - baseTime;
		}
			
		int min = (int)(time/60);
		int sec = (int)(time % 60);
		// Times past an hour show as 59:59. For example, 3700 seconds would otherwise be 61
		// minutes.
		if (min > 59) {
			min = 59;
			sec = 59;
		}
		
		// The string is rebuilt only when the shown minute or second changes. Calls within the
		// same second return the cached string.
		if (min == lastMin && sec == lastSec) {
			return lastTimeStr;
		}
		lastMin = min;
		lastSec = sec;
		lastTimeStr = string.Format("{0:00}:{1:00}", 
		                     min, sec);
		return lastTimeStr;
	}
	
	public string GetEndTimeString() {
		if (usedBomb || usedHint) {
			return "--:--.--";
		}
		int min = (int)(endTime/60);
		// The seconds keep their fraction for the two-decimal format, unlike GetTimeString.
		float sec = endTime % 60;
		if (min > 59) {
			min = 59;
			sec = 59;
		}
		return string.Format("{0:00}:{1:00.00}", 
		                     min, sec);
	}
	
	public bool GetSoundOn() {
		return save.soundOn;
	}
	
	public void SetSoundOn(bool on) {
		if (save.soundOn != on) {
			save.soundOn = on;
			PlayerPrefsX.SetBool("SoundOn", on);
		}
	}
	
	public int GetViewingMode3D() {
		return save.viewingMode3d;
	}
	
	public void SetViewingMode3D(int mode) {
		if (save.viewingMode3d != mode) {
			save.viewingMode3d = mode;
			PlayerPrefs.SetInt("ViewingMode3D", mode);
		}
	}
	
	public bool GetGuideDots3D() {
		return save.guideDots3d;
	}
	
	public void SetGuideDots3D(bool on) {
		if (save.guideDots3d != on) {
			save.guideDots3d = on;
			PlayerPrefsX.SetBool("GuideDots3D", on);
		}
	}
	
	public bool GetShowCameraLookHelp() {
		return save.showCameraLookHelp;
	}
	
	public void SetShowCameraLookHelp(bool on) {
		if (save.showCameraLookHelp != on) {
			save.showCameraLookHelp = on;
			PlayerPrefsX.SetBool("ShowCameraLookHelp", on);
		}
	}

	public bool GetFullscreen() {
		return save.fullScreen;
	}
	
	/// <summary>
	/// Fullscreen, touch-pad movement and tool grip mode stay in memory only. Nothing here writes
	/// them to PlayerPrefs, so they start again from the save object's defaults.
	/// </summary>
	public void SetFullscreen(bool on) {
		save.fullScreen = on;
	}

	public bool GetFocusOnSelected() {
		return save.focusOnSelected;
	}
	
	public void SetFocusOnSelected(bool on) {
		if (save.focusOnSelected != on) {
			save.focusOnSelected = on;
			PlayerPrefsX.SetBool("FocusOnSelected", on);
		}
	}
	
	public int GetGraphicsQuality() {
		return save.graphicsQuality;
	}
	
	public void SetGraphicsQuality(int mode) {
		if (save.graphicsQuality != mode) {
			save.graphicsQuality = mode;
			PlayerPrefs.SetInt("GraphicsQuality", mode);
		}
	}

	public float GetSlowMotion() {
		return save.slowMotion;
	}
	
	public void SetSlowMotion(float slowmo) {
		if (save.slowMotion != slowmo) {
			save.slowMotion = slowmo;
			PlayerPrefs.SetFloat("SlowMotion", slowmo);
		}
	}
	
	public bool GetDemoMode() {
		return demoMode;
	}
	
	public void SetDemoMode(bool demo) {
		demoMode = demo;
	}
	
	public bool GetUsedHint() {
		return usedHint;
	}
	
	public void SetUsedHint(bool hint) {
		usedHint = hint;
	}
	
	public bool GetUsedBomb() {
		return usedBomb;
	}
	
	public float GetMovementSpeed() {
		return save.movementSpeed;
	}
	
	/// <summary>
	/// One stored unit is ten meters, so the default 0.5 reads as 5.
	/// </summary>
	public float GetMovementSpeedInMeters() {
		return save.movementSpeed * 10.0f;
	}
	
	public void SetMovementSpeed(float speed) {
		// Round to appropriate value
		float newSpeed = Mathf.Round(speed * 1000.0f);
		// Snaps to steps of 0.005. For example, 0.4837 becomes 484 thousandths, then 96.8 rounds
		// to 97 steps, giving 0.485.
		newSpeed = 0.005f * Mathf.Round(newSpeed/5.0f);
		if (save.movementSpeed != newSpeed) {
			save.movementSpeed = newSpeed;
			PlayerPrefs.SetFloat("MovementSpeed", newSpeed);
		}
	}

	public int GetTouchPadMovement() {
		return save.touchPadMovement;
	}
	
	public void SetTouchPadMovement(int touchPadMovement) {
		save.touchPadMovement = touchPadMovement;
	}

	public int GetToolGripMode() {
		return save.toolGripMode;
	}
	
	public void SetToolGripMode(int toolGripMode) {
		save.toolGripMode = toolGripMode;
	}
	
	/// <summary>
	/// An unknown name returns 0.
	/// </summary>
	public int GetCustomGraphicsParameter(string paramName) {
		switch (paramName) {
		case "AntiAliasing":
			return save.customAntialiasing;
		case "MSAA":
			return save.customMSAA;
		case "SSAO":
			return save.customSSAO;
		case "EyeAdapt":
			return save.customAutoExposure;
		case "Bloom":
			return save.customBloom;
		case "HDR":
			return save.customHDRToneMapping;
		default:
			return 0;
		}
	}
	
	public void SetCustomGraphicsParameter(string paramName, int paramVal) {
        switch (paramName) {
		case "AntiAliasing":
			save.customAntialiasing = paramVal;
			break;
		case "MSAA":
			save.customMSAA = paramVal;
			break;
		case "SSAO":
			save.customSSAO = paramVal;
			break;
		case "EyeAdapt":
			save.customAutoExposure = paramVal;
			break;
		case "Bloom":
			save.customBloom = paramVal;
			break;
		case "HDR":
			save.customHDRToneMapping = paramVal;
			break;
		}
		
     	// All six values are rewritten after every call, even when the name matched no case and
     	// nothing changed.
     	PlayerPrefs.SetInt("CustomAntialiasing", save.customAntialiasing);
		PlayerPrefs.SetInt("CustomMSAA", save.customMSAA);
		PlayerPrefs.SetInt("CustomSSAO", save.customSSAO);
		PlayerPrefs.SetInt("CustomAutoExposure", save.customAutoExposure);
		PlayerPrefs.SetInt("CustomBloom", save.customBloom);
		PlayerPrefs.SetInt("CustomHDRToneMapping", save.customHDRToneMapping);
	}

	public int[] GetWeaponButtons() {
		return save.weaponButtons;
	}

	public void SetWeaponButtons(int[] weaponButtons) {
		// The array passed in is stored by reference, so later changes by the caller also change
		// the saved setting until it is written again.
		save.weaponButtons = weaponButtons;
		PlayerPrefsX.SetIntArray("WeaponButtons", weaponButtons);
	}
	
	private void CompleteLevel() {
		timerEnable = false;
		// The end time is taken here, and the timer is switched off so GetTime stops advancing.
		endTime = Time.time - baseTime;
		// Hi score, best time and completion are all recorded only when neither a bomb nor a hint
		// was used.
		if (!usedBomb && !usedHint && score > save.hiScores[level]) {
			save.hiScores[level] = score;
	        PlayerPrefsX.SetIntArray("HiScores", save.hiScores);
	    }
		if (!usedBomb && !usedHint && endTime < save.bestTimes[level]) {
			// A run under a minute is logged as an error but still recorded. Only a zero or
			// negative time is refused.
			if (endTime < 60.0f) {
				Debug.LogError("Best time " + endTime + " too fast!");
			}
			if (endTime > 0.0f) {
				save.bestTimes[level] = endTime;
		        PlayerPrefsX.SetFloatArray("BestTimes", save.bestTimes);
			}
	    }
		if (!usedBomb && !usedHint) {
			save.levelsCompleted[level] = true;				
	        PlayerPrefsX.SetBoolArray("LevelsCompleted", save.levelsCompleted);	        
	        AchievementManager.Instance.UnlockAchievement("COMPLETED_" + level);
	        AchievementManager.Instance.UpdateLeaderboard("SCORE" + level, score);
	        // Leaderboard times are in whole milliseconds, so 75.5 seconds is sent as 75500.
	        AchievementManager.Instance.UpdateLeaderboard("TIME" + level, (int)(1000 * endTime));
		}		
	}
}
