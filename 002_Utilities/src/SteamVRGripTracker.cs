/*
 * Inspector fields only: support grips and a pivot transform.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRGripTracker")]
public class SteamVRGripTracker : MonoBehaviour
{
	public SteamVRGrip[] supportGrips;	
	public Transform pivotPoint;


}
