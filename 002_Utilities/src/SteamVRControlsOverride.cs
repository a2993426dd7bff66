/*
 * Lists button trackers in the inspector and answers whether an axis direction or a button is
 * claimed by a tracker for a device type. A tracker set to All matches every device type.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRControlsOverride")]
public class SteamVRControlsOverride : MonoBehaviour 
{
  public enum InteractionType
  {
    TouchpadPress = 0,
    ButtonPressDown = 1,
  }

  [System.Serializable]
  public class SteamVRButtonTracker
  {
    public string buttonName;
    public Vector2 direction;
    public float buttonTime;
    public InteractionType interactionType;
    public Valve.VR.EVRButtonId buttonId;
    public GameObject[] listeners;
    public SteamVRMouseOrbit.SteamVRDeviceType deviceType = SteamVRMouseOrbit.SteamVRDeviceType.All;
  }

  public SteamVRButtonTracker[] buttonTrackers;

	public SteamVRButtonTracker[] GetButtonTrackers()
	{
		return buttonTrackers;
	}

    public bool IsAxisOverridden(Vector2 dir, SteamVRMouseOrbit.SteamVRDeviceType deviceType)
    {
        // buttonTrackers must not be null. A dot product above 0.7071, about cos 45°, means the
        // directions lie within 45 degrees when both are unit length; tracker (0,1) and dir
        // (0.6,0.8) give 0.8, so the result is true.
        foreach (SteamVRButtonTracker tracker in buttonTrackers)
        {
            if (tracker.deviceType == deviceType || tracker.deviceType == SteamVRMouseOrbit.SteamVRDeviceType.All)
            {
                if (Vector2.Dot(tracker.direction, dir) > 0.7071f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsButtonOverridden(Valve.VR.EVRButtonId buttonId, SteamVRMouseOrbit.SteamVRDeviceType deviceType)
    {
        // Only buttonId and device type are compared here; direction and interaction type are
        // ignored.
        foreach (SteamVRButtonTracker tracker in buttonTrackers)
        {
            if (tracker.deviceType == deviceType || tracker.deviceType == SteamVRMouseOrbit.SteamVRDeviceType.All)
            {
                if (tracker.buttonId == buttonId)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
