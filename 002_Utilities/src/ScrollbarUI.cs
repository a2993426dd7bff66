/*
 * Lets laser pointer input drive a Scrollbar directly. Start unhooks the bar from any sibling
 * ScrollRect and hides it. Thumbstick input nudges the value at a fixed rate, and drag input moves
 * it by the change since the previous position. Both input paths share lastScrollPos, where
 * Vector2.zero means there is no baseline yet.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ScrollbarUI")]
public class ScrollbarUI : MonoBehaviour {
	private Scrollbar myScrollBar;
	private Vector2 lastScrollPos;
	private bool isScrollTouch;
	private float scrollSpeed = 0.1f;
	private float thumbstickSpeed = 0.025f;

	void Start() {
		myScrollBar = GetComponent<Scrollbar>();
		// Clearing the sibling ScrollRect's reference stops that ScrollRect from updating this
		// bar, so only the laser handlers below move it.
		foreach (Transform child in transform.parent) {
			ScrollRect checkScroll = child.gameObject.GetComponent<ScrollRect>();
			if(checkScroll && checkScroll.verticalScrollbar == myScrollBar)
				checkScroll.verticalScrollbar = null;
			if(checkScroll && checkScroll.horizontalScrollbar == myScrollBar)
				checkScroll.horizontalScrollbar = null;
		}
		
		gameObject.SetActive(false);
	}
	
	public void OnLaserScrollUITouch(bool isTouch) {
		isScrollTouch = isTouch;
		// Ending a touch clears the baseline, so the next drag starts fresh instead of jumping by
		// the distance moved while not touching.
		if(isScrollTouch == false)
			lastScrollPos = Vector2.zero;
	}

	public void OnLaserThumbstickUI(Vector2 scrollPos) {
		if (myScrollBar) {
			switch (myScrollBar.direction) {
				case Scrollbar.Direction.BottomToTop:
				case Scrollbar.Direction.TopToBottom:
					// A full stick deflection of y = 1 adds 0.025 per call; the bar's direction
					// decides which axis is read.
					myScrollBar.value += thumbstickSpeed * scrollPos.y;
					break;
				case Scrollbar.Direction.LeftToRight:
				case Scrollbar.Direction.RightToLeft:
					myScrollBar.value += thumbstickSpeed * scrollPos.x;
					break;
			}
			// The stick position also becomes the drag baseline, so a drag right after thumbstick
			// use is measured from it.
			lastScrollPos = scrollPos;
		}
	}
	
	public void OnLaserScrollUI(Vector2 scrollPos) {
		// A zero position counts as no baseline, so the first sample after a reset only records
		// the position and moves nothing.
		if(lastScrollPos == Vector2.zero)
			lastScrollPos = scrollPos;
		if (myScrollBar && lastScrollPos != scrollPos) {
			switch (myScrollBar.direction) {
				case Scrollbar.Direction.BottomToTop:
				case Scrollbar.Direction.TopToBottom:
					// Moving from y = 0.5 to y = 0.7 adds 0.1 * 0.2 = 0.02 to the value.
					myScrollBar.value += scrollSpeed * (scrollPos.y - lastScrollPos.y);
					break;
				case Scrollbar.Direction.LeftToRight:
				case Scrollbar.Direction.RightToLeft:
					myScrollBar.value += scrollSpeed * (scrollPos.x - lastScrollPos.x);
					break;
			}
			lastScrollPos = scrollPos;
		}
	}
}
