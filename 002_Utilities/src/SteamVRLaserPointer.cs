/*
 * Inspector-only settings for a laser pointer: prefabs, rig and head transforms, teleport and UI
 * layer masks, a hand animator and listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[AddComponentMenu("SteamVR/SteamVRLaserPointer")]
public class SteamVRLaserPointer : MonoBehaviour
{
    public GameObject laserPrefab;
    public Transform cameraRigTransform;
    public GameObject teleportReticlePrefab;
    public Transform headTransform;
    public Vector3 teleportReticleOffset;
    public LayerMask teleportMask;
    public LayerMask uiMask;
    public Animator handAnimator;

    public GameObject[] listeners;
}
