/*
 * Holds an object's tooltip settings: a mode, a device filter defaulting to All, a prefab, the
 * text, and recursion and always-show flags.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("SteamVR/SteamVRTooltip")]
public class SteamVRTooltip : MonoBehaviour
{
    public SteamVRTooltipMode tooltipMode = SteamVRTooltipMode.Normal;

    // only show these prefabs for these device types
    public SteamVRMouseOrbit.SteamVRDeviceType deviceType = SteamVRMouseOrbit.SteamVRDeviceType.All;
    public GameObject tooltipPrefab;
    public string tooltip;
    public bool recursive = false;
    public bool alwaysShow = false;

    public enum SteamVRTooltipMode
    {
        Normal,
        Grab,
    }
}
