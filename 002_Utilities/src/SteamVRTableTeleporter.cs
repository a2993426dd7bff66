/*
 * Registers a menu component that only stores a Disassemble reference.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRTableTeleporter")]
public class SteamVRTableTeleporter : MonoBehaviour {

	public Disassemble tableTop;
}
