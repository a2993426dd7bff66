/*
 * Inspector fields only: listener objects and a touch phase defaulting to Canceled.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRControllerTracker")]
public class SteamVRControllerTracker : MonoBehaviour {
	
	public GameObject[] listeners;	
	public TouchPhase touchPhase = TouchPhase.Canceled;	
	
}
