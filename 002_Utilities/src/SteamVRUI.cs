/*
 * Shows or hides the Canvas, and any Collider on the same object, by flipping one visibility flag;
 * Start must run first because DoShowHideUI uses the cached Canvas.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("SteamVR/SteamVRUI")]
[RequireComponent(typeof(Canvas))]
public class SteamVRUI : MonoBehaviour
{
    /// <summary>
    /// Static, so all SteamVRUI instances share one value.
    /// </summary>
    private static Transform uiParent;

    public Vector2 uiSize;
    public Vector3 uiOffset;
    public Vector3 uiRotationEuler;
    public Vector3 uiScaleFactor;
    public Transform uiParentOverride;
    private Canvas canvas;
    private Collider canvasCollider;
    private bool showToggle = true;

    public static void SetUIParent(Transform uip)
    {
        uiParent = uip;
    }

    void Start()
    {
        canvas = GetComponent<Canvas>();
        canvasCollider = GetComponent<Collider>();
    }

    public void ShowHideUI()
    {
        showToggle = !showToggle;
        DoShowHideUI();
    }

    /// <summary>
    /// Does nothing when already shown, so repeated calls are harmless.
    /// </summary>
    public void ShowUI()
    {
        if (showToggle == false)
        {
            showToggle = true;
            DoShowHideUI();
        }
    }

    void DoShowHideUI()
    {
        if (showToggle == false)
        {
            canvas.enabled = false;
            // The collider is optional, unlike the Canvas that RequireComponent guarantees.
            if (canvasCollider)
            {
                canvasCollider.enabled = false;
            }
        }
        else
        {
            canvas.enabled = true;
            if (canvasCollider)
            {
                canvasCollider.enabled = true;
            }
        }
    }
}
