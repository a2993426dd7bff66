/*
 * Only holds a cool-down time, half a second by default.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRIndexFinger")]
public class SteamVRIndexFinger : MonoBehaviour {
	
	public float coolDownTime = .5f;
}
