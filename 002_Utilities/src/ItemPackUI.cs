using UnityEngine;

/// <summary>
/// The item pack screen. Its mainMenu is the screen it belongs to; ToolMenuUI points it at the
/// level's LevelUI.
/// </summary>
[AddComponentMenu("UI/ItemPackUI")]
public class ItemPackUI : BaseUI {
	/// <summary>
	/// Loads the chosen level behind a loading screen, as LevelUI.OnReload does.
	/// </summary>
	public void OnLoadLevel(string levelName) {
		GameObject loadingScreenObj = Instantiate(loadingScreen, Vector3.zero, Quaternion.identity);
		LoadingUI loadingUI = loadingScreenObj.GetComponent<LoadingUI>();
		loadingUI.SetLoadingLevel(levelName);
		loadingUI.PushActiveGUI(gameObject, loadingScreenObj);
	}
}
