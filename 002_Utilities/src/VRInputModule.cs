using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// The EventSystem's input module for VRMouseOrbit's VR view, which enables it in VREnable and
/// disables it in VRDisable. The pointer is the gaze: the centre of the main camera's part of the
/// screen, where the reticle is. The interface element found there is the one entered, and is sent
/// OnPointerExit when the gaze leaves it; pressing the controller's main trigger, the mouse button
/// or the screen sends it OnPointerDown, and letting go sends OnPointerUp to the element pressed.
/// </summary>
[AddComponentMenu("VR/VRInputModule")]
public class VRInputModule : BaseInputModule {
	private PointerEventData pointerData;
	private GameObject pressed;
	private bool wasDown;

	/// <summary>
	/// Ignores pointerId and answers for the gaze: true while it is on an interface element, so
	/// VRMouseOrbit neither selects nor walks then.
	/// </summary>
	public override bool IsPointerOverGameObject(int pointerId) {
		return (pointerData != null && pointerData.pointerEnter != null);
	}

	public override void Process() {
		EventSystem eventSystem = GetComponent<EventSystem>();
		Camera cam = Camera.main;
		if (!eventSystem || !cam) {
			return;
		}
		if (pointerData == null) {
			pointerData = new PointerEventData(eventSystem);
		}
		Rect view = cam.rect;
		pointerData.position = new Vector2((view.x + view.width * 0.5f) * Screen.width, (view.y + view.height * 0.5f) * Screen.height);

		List<RaycastResult> results = new List<RaycastResult>();
		eventSystem.RaycastAll(pointerData, results);
		GameObject gazed = results.Count > 0 ? results[0].gameObject : null;
		if (gazed != pointerData.pointerEnter) {
			if (pointerData.pointerEnter) {
				IPointerExitHandler exitHandler = pointerData.pointerEnter.GetComponentInParent<IPointerExitHandler>();
				if (exitHandler != null) {
					exitHandler.OnPointerExit(pointerData);
				}
			}
			pointerData.pointerEnter = gazed;
		}

		bool down = IsHeld(VRControllerTracker.touchPhase) || IsHeld(StylusTracker.touchPhase) || (Input.touchCount > 0 && IsHeld(Input.GetTouch(0).phase));
		if (down && !wasDown && gazed) {
			IPointerDownHandler downHandler = gazed.GetComponentInParent<IPointerDownHandler>();
			if (downHandler != null) {
				downHandler.OnPointerDown(pointerData);
				pressed = ((Component)downHandler).gameObject;
			}
		}
		if (!down && wasDown && pressed) {
			IPointerUpHandler upHandler = pressed.GetComponentInParent<IPointerUpHandler>();
			if (upHandler != null) {
				upHandler.OnPointerUp(pointerData);
			}
			pressed = null;
		}
		wasDown = down;
	}

	private static bool IsHeld(TouchPhase phase) {
		return phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary;
	}
}
