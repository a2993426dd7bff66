/*
 * Relays a hand's trigger value to listener objects and handles releasing, throwing or placing the
 * object this component sits on. OnFire scales and clamps the input, sends OnPinch to listeners on
 * each change and sends OnTouch on an upward crossing of 0.05, keeping the last value in
 * lastTriggerVal between calls. OnThrow and OnPlace both send OnUnGrab with the current parent to
 * this object, where a SteamVRTool can detach it. OnDestroyFixedJoint is the hand-side reply that
 * drops the joint holding a released tool.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRMouseOrbit")]
public class SteamVRMouseOrbit : MonoBehaviour {
    public Transform sphereCast;
    public Transform[] raycastOrigins;
    public Animator handAnimator;
    public bool canDrag = true;
    public bool isDragging = false;
    public bool isProgressDrag = false;
    public bool isGrabbing = false;
    public bool isPointing = false;
    public FixedJoint fixedJoint;
    public GameObject[] listeners;
    public AudioClip soundOverride;
    public GameObject tooltipPrefab;
    public float distanceMax = 1000;

    private float lastTriggerVal;

    public void OnFire(float buttonTime)
    {
        // Example: a raw 0.03 becomes 0.3 and anything from 0.1 upward becomes 1, so listeners
        // always get a value in 0..1.
        buttonTime *= 10;
        buttonTime = Mathf.Clamp(buttonTime, 0, 1f);

        foreach(GameObject g in listeners)
        {
            if ((!g))
                continue;

            // lastTriggerVal is only updated after the loop, so every listener sees the same
            // old-to-new transition.
            if (buttonTime != lastTriggerVal)
            {
                g.SendMessage("OnPinch", buttonTime, SendMessageOptions.DontRequireReceiver);
                // OnTouch fires once per rising edge, such as 0.02 followed by 0.3, and can fire
                // again only after the value falls below 0.05.
                if (buttonTime >= 0.05f && lastTriggerVal < 0.05f)
                {
                    g.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        lastTriggerVal = buttonTime;
    }

    public void OnThrow(float buttonTime)
    {
        // The parent is captured before OnUnGrab, because a release handler such as
        // SteamVRTool.OnUnGrab sets the parent to null.
        GameObject parentObj = transform.parent.gameObject;
        SendMessage("OnUnGrab", parentObj, SendMessageOptions.DontRequireReceiver);
        // throw it
        Rigidbody body = GetComponent<Rigidbody>();

        if (body)
        {
            // The speed of 10 is divided by the parent's world y scale, and the direction is the
            // parent's scaled forward; with a uniform parent scale of 2 this gives 10/2 times a
            // length-2 vector, which is 10 world units either way.
            body.velocity = 10 / parentObj.transform.lossyScale.y * parentObj.transform.TransformVector(Vector3.forward);
        }
    }

    public void OnPlace(float buttonTime)
    {
        // rigidbody

        Rigidbody body = GetComponent<Rigidbody>();

        if (!body)
        {
            // When no Rigidbody exists, a PrepRigidbody component is required here to build one.
            body = GetComponent<PrepRigidbody>().CreateRigidbody();
        }

        GameObject parentObj = transform.parent.gameObject;

        SendMessage("OnUnGrab", parentObj, SendMessageOptions.DontRequireReceiver);
    }

    public void OnDestroyFixedJoint(GameObject tool)
    {
        // A released tool tells its hand to drop the joint that held it.
        if (fixedJoint && fixedJoint.connectedBody && fixedJoint.connectedBody.gameObject == tool)
        {
            // Only a joint whose connected body belongs to exactly this tool is removed; a joint
            // holding anything else stays.
            Destroy(fixedJoint);
        }
    }

    /// <summary>
    /// SteamVRTooltip uses these values as its device filter, with All as its default.
    /// </summary>
    public enum SteamVRDeviceType
    {
        None,
        All,
        HTCVive,
        OculusTouch,
    }
}
