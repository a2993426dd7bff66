// Stand-in for the phone VR plugin's gaze reticle: a component that records what the gaze last started and exited on.
using UnityEngine;

public class GvrReticle : MonoBehaviour {
	public GameObject lastGazeStartTarget;
	public Vector3 lastGazeStartPoint;
	public GameObject lastGazeExitTarget;
	/// <summary>True from a gaze start until the next gaze exit.</summary>
	public bool gazing;

	public void OnGazeStart(Camera camera, GameObject targetObject, Vector3 intersectionPosition, bool isInteractive) {
		lastGazeStartTarget = targetObject;
		lastGazeStartPoint = intersectionPosition;
		gazing = true;
	}

	public void OnGazeExit(Camera camera, GameObject targetObject) {
		lastGazeExitTarget = targetObject;
		gazing = false;
	}
}
