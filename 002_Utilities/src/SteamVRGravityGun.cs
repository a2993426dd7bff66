/*
 * Inspector fields only: laser prefab, sphere and raycast transforms, claws, lights, grab sound
 * and an on flag.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRGravityGun")]
public class SteamVRGravityGun : MonoBehaviour {

	public GameObject laserPrefab;		
	public Transform spherePos;
	public Transform raycastPos;
	public bool isOn;
	public GameObject[] claws;
	public GameObject[] lights;
	public AudioSource grabSound;
}
