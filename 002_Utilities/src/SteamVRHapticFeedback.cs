/*
 * On OnLaunch, pulses the controller of the nearest SteamVR_TrackedObject among its parents; Start
 * and Update do nothing.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRHapticFeedback")]
public class SteamVRHapticFeedback : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

    public void OnLaunch()
    {
       
        SteamVR_TrackedObject trackedObj = GetComponentInParent<SteamVR_TrackedObject>();

        if (trackedObj)
        {
            var device = SteamVR_Controller.Input((int)trackedObj.index);
            if (device != null)
            {
                // Sends a 4000-microsecond pulse; nothing happens without a tracked parent or a
                // device.
                device.TriggerHapticPulse(4000,Valve.VR.EVRButtonId.k_EButton_Axis0);
            }
        }       
        
    }
	

}
