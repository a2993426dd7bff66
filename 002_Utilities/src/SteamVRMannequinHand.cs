/*
 * Registers a menu component that only stores a cooldown time.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRMannequinHand")]
public class SteamVRMannequinHand : MonoBehaviour {

    public float coolDownTime = 0.5f;
}
