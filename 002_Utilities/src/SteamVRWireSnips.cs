/*
 * Stores speed, sphere radius and position, and an on flag.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRWireSnips")]
public class SteamVRWireSnips : MonoBehaviour {
    public float speed = 1;
    public float sphereRadius = 0.1f;
    public Transform spherePos;
    public bool isOn = false;
}
