/*
 * Inspector-only fields for a motion pointer's hand animator, camera rig and head transforms.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRMotionPointer")]
public class SteamVRMotionPointer : MonoBehaviour
{
    public Animator handAnimator;
    public Transform cameraRigTransform;
    public Transform headTransform;
}
