/*
 * Base for UI screens that keeps a one-step back chain: a pushed screen stores the screen it hid
 * in previousGui, and popping shows that screen again. PushGUI and PopGUI create new copies of
 * prefabs and destroy the current screen, while the Active variants only switch objects that
 * already exist. The class also loads a scene asynchronously after unloading unused assets, pauses
 * or resumes a root MusicPlayer, and switches panels on or off one frame later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[AddComponentMenu("UI/BaseUI")]
public class BaseUI : MonoBehaviour {
	public float scale;
	
	public GameObject titleScreen;
	public GameObject settingsScreen;
	public GameObject helpScreen;
	public GameObject aboutScreen;
	public GameObject mainMenu;
	public GameObject itemPreview;
	public GameObject loadingScreen;
	public GameObject previousGui;

	protected string loadingLevel;

	protected AsyncOperation loadProgress;

	/// <summary>
	/// Does nothing unless a subclass has set loadingLevel first.
	/// </summary>
	protected void LoadLevel(){
		if(string.IsNullOrEmpty(loadingLevel))
			return;

		Resources.UnloadUnusedAssets();

		StartCoroutine(LoadLevelCoroutine());
	}

	IEnumerator LoadLevelCoroutine(){
		// The load starts only after the current frame has rendered, so loadProgress stays null
		// until then.
		yield return new WaitForEndOfFrame();

		loadProgress = SceneManager.LoadSceneAsync(loadingLevel);

        yield return loadProgress;
	}

	protected void PauseMusic(){
		// The leading slash limits the search to a root object named MusicPlayer.
		GameObject musicPlayerGameObj = GameObject.Find("/MusicPlayer");
		if(!musicPlayerGameObj) {
			print("Warning: MusicPlayer not found");
			return;
		}
		var musicPlayer = musicPlayerGameObj.GetComponent<MusicPlayer>();
		musicPlayer.Pause();
	}

	protected void ResumeMusic(){
		GameObject musicPlayerGameObj = GameObject.Find("/MusicPlayer");
		if(!musicPlayerGameObj) {
			print("Warning: MusicPlayer not found");
			return;
		}
		var musicPlayer = musicPlayerGameObj.GetComponent<MusicPlayer>();
		musicPlayer.Play();
	}

	public void SwitchGUI(GameObject newGui){
		// Destroy takes effect at the end of the frame, so the rest of this method still runs; no
		// previousGui is recorded, so the new screen cannot pop back to this one.
		Destroy(gameObject);
		GameObject go = Instantiate(newGui, Vector3.zero, Quaternion.identity);
		go.SendMessage("InitGUI", null, SendMessageOptions.DontRequireReceiver);
		go.SetActive(true);

		Resources.UnloadUnusedAssets();
	}

	public void PushGUI(GameObject newGui){
		PushGUI (gameObject, newGui);
	}

	public void PushGUI(GameObject oldGui, GameObject newGui){
		if(oldGui) {
			oldGui.SetActive(false);
		}
		GameObject go = Instantiate(newGui, Vector3.zero, Quaternion.identity);
		go.SendMessage("InitGUI", null, SendMessageOptions.DontRequireReceiver);
		// The new object must carry a BaseUI, otherwise this line throws.
		go.GetComponent<BaseUI>().previousGui = oldGui;
		go.SetActive(true);
	}

	public void PushActiveGUI(GameObject newGui){
		PushActiveGUI (gameObject, newGui);
	}

	public void PushActiveGUI(GameObject oldGui, GameObject newActiveGui){
		if(oldGui) {
			oldGui.SetActive(false);
		}
		newActiveGui.GetComponent<BaseUI>().previousGui = oldGui;
		newActiveGui.SetActive(true);
	}
	
	public void PopActiveGUI(){
		if(previousGui) {
			gameObject.SetActive(false);
			previousGui.SetActive(true);
			previousGui = null;
		}
	}

	public void PopGUI(){
		if(previousGui) {
			Destroy(gameObject);
			previousGui.SetActive(true);
			previousGui = null;
		}
	}

	protected IEnumerator SetInactiveNextFrame(params GameObject[] panels) {
		// Yielding 0 waits one frame before the change; null entries are skipped.
		yield return 0;
		
		foreach(GameObject panel in panels) {
			if(panel)
				panel.SetActive(false);
		}
	}
	
	protected IEnumerator SetActiveNextFrame(params GameObject[] panels) {
		yield return 0;
		
		foreach(GameObject panel in panels) {
			if(panel)
				panel.SetActive(true);
		}
	}
}
