using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRTooltipTracker")]
public class SteamVRTooltipTracker : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
    }
}
