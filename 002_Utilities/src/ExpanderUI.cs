/*
 * Toggles a panel open or shut by animating its vertical scale between 0 and 1 each frame, and
 * swaps the button icon to match.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ExpanderUI")]
public class ExpanderUI : MonoBehaviour {
	public Sprite dropdownSprite;
	public Sprite dropupSprite;
	public RectTransform expanderPanelRect;
	public Image expanderIcon;

	public bool buttonState = false;

	private bool isExpanding = false;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
		if(isExpanding && expanderPanelRect.localScale.y < 1.0f) {
			float scaleY = expanderPanelRect.localScale.y;
			// Dividing by timeScale gives unscaled time, so the speed is 10 per real second and a
			// full open takes about 0.1 s. At timeScale 0 it steps 1 per frame instead, which
			// opens or shuts the panel fully in one frame.
			scaleY += 10.0f * (Time.timeScale == 0.0f ? 1.0f : Time.deltaTime/Time.timeScale);
			if(scaleY > 1.0f)
				scaleY = 1.0f;
			
			expanderPanelRect.localScale = new Vector3(expanderPanelRect.localScale.x, scaleY, expanderPanelRect.localScale.z);
		}
		if(!isExpanding && expanderPanelRect.localScale.y > 0.0f) {
			float scaleY = expanderPanelRect.localScale.y;
			scaleY -= 10.0f * (Time.timeScale == 0.0f ? 1.0f : Time.deltaTime/Time.timeScale);
			if(scaleY < 0.0f)
				scaleY = 0.0f;
			expanderPanelRect.localScale = new Vector3(expanderPanelRect.localScale.x, scaleY, expanderPanelRect.localScale.z);
		}
	}
	
	public void OnExpandButton() {
		isExpanding = !isExpanding;
		if(expanderIcon) {
			expanderIcon.sprite = isExpanding ? dropdownSprite : dropupSprite;
		}
	}
}
