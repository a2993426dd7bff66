/*
 * Registers a menu component with no fields or behaviour of its own.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRScaler")]
public class SteamVRScaler : MonoBehaviour {
}
