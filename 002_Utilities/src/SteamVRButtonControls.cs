/*
 * Holds a private controls-override reference and device type, with no behavior.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRButtonControls")]
public class SteamVRButtonControls : MonoBehaviour {

  private SteamVRControlsOverride controlsOverride;
  private SteamVRMouseOrbit.SteamVRDeviceType deviceType;

 

}
