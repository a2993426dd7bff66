/*
 * An EventSystem input module whose Process step does nothing; it only answers whether a pointer
 * is over a UI object, using stored pointer data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[AddComponentMenu("SteamVR/SteamVRInputModule")]
public class SteamVRInputModule : BaseInputModule
{
    public SteamVRControllerTracker controllerTracker;
    public Transform uiParent;
    public LayerMask cullingMask;

    public float clickTime = 0.1f;
    private PointerEventData pointerData;

    public static Camera UICamera { get; private set; }

    private Vector2 lastHeadPose;         // The last head pose

    /// <summary>
    /// Ignores pointerId and returns true only when pointer data exists and has an entered object.
    /// </summary>
    public override bool IsPointerOverGameObject(int pointerId)
    {
        return (pointerData != null && pointerData.pointerEnter != null);
    }

    public override void Process()
    {
    }
}
