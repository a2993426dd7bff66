/*
 * On start, rescales the box size and center of every child reflection probe, inactive ones
 * included, by the object's local scale relative to a base of 10. When the object's y rotation
 * rounds to 180 degrees, it turns off the normal probe and turns on the reversed one.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRReflectionProbeScaler")]
public class SteamVRReflectionProbeScaler : MonoBehaviour
{
    float baseScale = 10f;

    public GameObject normalReflectionProbe;
    public GameObject reverseReflectionProbe;
	// Use this for initialization
	void Start ()
    {
        ReflectionProbe[] reflections = GetComponentsInChildren<ReflectionProbe>(true);

        foreach(ReflectionProbe r in reflections)
        {
            Vector3 rCenter = r.center;
            Vector3 rSize = r.size;

            // Example: localScale (20,10,5) gives factors (2,1,0.5), so a probe size of (4,4,4)
            // becomes (8,4,2).
            r.size = Vector3.Scale(rSize, transform.localScale / baseScale);
            r.center = Vector3.Scale(rCenter, transform.localScale / baseScale);
        }

        // A turn of 180 degrees, to the whole degree, swaps to the reversed probe.
        if (Mathf.RoundToInt(transform.eulerAngles.y) == 180)
        {
            normalReflectionProbe.SetActive(false);
            reverseReflectionProbe.SetActive(true);
        }
	}
}
