/*
 * Inspector settings only: hit threshold, cool-down time and hammer sound.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRHammer")]
public class SteamVRHammer : MonoBehaviour {
	public float hitThreshold = 2f;
	public float coolDownTime = .5f;
	public AudioClip hammerSound;
}
