/*
 * Tool info panel that shows a tool's name and description and shows the buy panel only while the
 * tool is locked. Start hands the root LevelUI object, when found, to the bomb pack as its
 * mainMenu.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ToolMenuUI")]
public class ToolMenuUI : MonoBehaviour {	
	public GameObject buyBombPanel;
	public GameObject buyBombBuyMessage;
	public GameObject buyBombNoBuyMessage;
	public GameObject buyBombButton;
	public ItemPackUI buyBombPack;
	public Text toolNameTxt;
	public Text toolDescTxt;


	void Start() {
		GameObject mainMenu = GameObject.Find("/LevelUI");
		if(mainMenu != null)
			buyBombPack.mainMenu = mainMenu;
	}
	
	void Update() {
	}
	
	public void SetToolName(string name) {
		toolNameTxt.text = name;
	}

	public void SetToolDesc(string desc) {
		toolDescTxt.text = desc;
	}
	
	public void SetLocked(bool locked) {
		if(locked) {
			buyBombPanel.SetActive(true);
		}
		else {
			buyBombPanel.SetActive(false);
		}
	}
}
