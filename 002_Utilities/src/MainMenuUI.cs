/*
 * Stores its GameObject in the static Instance at Start, survives scene loads only as a root
 * object, and pops the active GUI on Escape.
 */
using UnityEngine;

[AddComponentMenu("UI/MainMenuUI")]
public class MainMenuUI : BaseUI {
	public static GameObject Instance = null;

	protected void Start() {
		Instance = gameObject;
		if(this.transform.parent == null)
			DontDestroyOnLoad(this);
	}

	void Update() {
		if(Input.GetKeyUp(KeyCode.Escape)) {
			OnBackButton();
		}
	}

	public void OnBackButton() {
		PopActiveGUI();
	}
}
