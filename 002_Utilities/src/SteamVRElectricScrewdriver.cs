/*
 * Inspector settings only: a sphere position and radius, an on flag and a speed.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRElectricScrewdriver")]
public class SteamVRElectricScrewdriver : MonoBehaviour {
	
	public Transform spherePos;
	public bool isOn;
	public float speed = 1f;
	public float sphereRadius=.1f;
}
