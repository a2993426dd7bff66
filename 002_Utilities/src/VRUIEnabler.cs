/*
 * Places the canvas in world space in front of the viewer while their gaze points down, with
 * separate on and off angles so it doesn't flicker. OnEnable switches it to hidden world space,
 * LateUpdate places and toggles it, and OnDisable restores overlay mode, scale and shader.
 */
using UnityEngine;

/**
 * @description Shows the UI panel in world space when looking down
 */
[AddComponentMenu("VR/VRUIEnabler")]
public class VRUIEnabler : MonoBehaviour {
	public GameObject ui;
	public Shader uiShader;
	public Vector3 uiScaleFactor;

	Vector3 oriScale;
	Shader oriShader;

	public float angleOnThreshold = 30.0f;
	public float angleOffThreshold = 60.0f;
	public float uiOffset = 2.0f;
	public float uiDistance = 5.0f;

	void OnEnable() {
		oriShader = Canvas.GetDefaultCanvasMaterial().shader;
		oriScale = ui.GetComponent<RectTransform>().localScale;
		ui.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
		ui.GetComponent<Canvas>().enabled = false;
	}

	void OnDisable() {
		Canvas.GetDefaultCanvasMaterial().shader = oriShader;
		if (ui) {
			ui.GetComponent<RectTransform>().localScale = oriScale;
			ui.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			ui.GetComponent<Canvas>().enabled = true;
		}
	}

	void LateUpdate() {
		// angle is 0° when looking straight down; below angleOnThreshold (30°) the panel appears,
		// above angleOffThreshold (60°) it hides, and in between it keeps its state.
		float angle = Vector3.Angle(transform.TransformDirection(Vector3.forward), -Vector3.up);

		if (angle < angleOnThreshold && !ui.GetComponent<Canvas>().enabled) {
			Material material = Canvas.GetDefaultCanvasMaterial();
			material.shader = uiShader;
			// Placed only when it appears, uiDistance along the gaze and uiOffset down in its own
			// frame; it does not follow the head afterwards.
			ui.transform.position = transform.position + uiDistance * transform.TransformDirection(Vector3.forward);
			ui.transform.rotation = transform.rotation;
			ui.transform.Translate(-uiOffset * Vector3.up, Space.Self);
			ui.GetComponent<RectTransform>().localScale = Vector3.Scale(oriScale, uiScaleFactor);
			ui.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
			ui.GetComponent<Canvas>().enabled = true;
		} else if (angle > angleOffThreshold && ui.GetComponent<Canvas>().enabled) {
			Material material = Canvas.GetDefaultCanvasMaterial();
			material.shader = oriShader;
			ui.GetComponent<Canvas>().enabled = false;
		}
	}
}
