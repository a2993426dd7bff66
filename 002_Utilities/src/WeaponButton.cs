/*
 * Weapon selection button that holds a serialized weapon index and icon sprite. Its locked state
 * is simply whether the lock image is enabled, and Update swaps the base and highlight graphics
 * every frame to follow isSelected.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
[AddComponentMenu("UI/WeaponButton")]
public class WeaponButton : MonoBehaviour {
	public KeyCode buttonKeyCode;
	
	[SerializeField]
	private int weaponIdx;
	public bool isSelected;
	public Image buttonGraphic;
	public Image highlightGraphic;
	public Image buttonIcon;
	public Image buttonLock;

	public int WeaponIndex { 
		get { return weaponIdx; } 
		set { weaponIdx = value; }
	}
	
	public Sprite WeaponSprite { 
		get { return buttonIcon.sprite; }
		set { buttonIcon.sprite = value; }
	}
	
	public bool GetLocked() {
		return buttonLock.enabled;
	}
	
	public void SetLocked(bool locked) {
		buttonLock.enabled = locked;
	}
	
	void Update() {
		// Exactly one of the two graphics is enabled after each frame.
		if(isSelected) {
			buttonGraphic.enabled = false;
			highlightGraphic.enabled = true;
		}
		else {
			buttonGraphic.enabled = true;
			highlightGraphic.enabled = false;
		}
	}
}
