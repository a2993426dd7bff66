/*
 * Declares fields for a model, hand, index and render model state, with no behavior.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRControlsHelp")]
public class SteamVRControlsHelp : MonoBehaviour {

	public GameObject model;
	public GameObject hand; 
	public int index;
	private SteamVR_RenderModel renderModel;
	private bool modelEnabled;

	

}
