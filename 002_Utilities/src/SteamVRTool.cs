/*
 * Base tool component that holds grab, UI and category settings and a virtual release routine,
 * which SteamVRStickyTool overrides. On release from the hand it is still parented to, OnUnGrab
 * re-enables colliders and detaches the tool. It then runs its Disassemble component and makes
 * sure a Rigidbody exists through PrepRigidbody. Finally it turns every child body into a
 * free-falling one and asks the hand to drop its joint.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRTool")]
public class SteamVRTool : MonoBehaviour
{
    public Vector3 grabOffset = Vector3.zero;
    public Vector3 grabLeftOffset = Vector3.zero;
    public Vector3 grabRotation = Vector3.zero;
    public Vector3 grabLeftRotation = Vector3.zero;
    public Vector3 grabNoVRRotation = Vector3.zero;
    public Vector3 grabNoVROffset = Vector3.zero;
    public bool enableCollisions = false;
    public Vector3 uiOffset = Vector3.zero;
    public Vector3 uiRotation = Vector3.zero;
    public Vector3 uiScale = Vector3.zero;
    public string uiName;
    public string uiDesc;
    public int itemPack = 0;
    public DisassembleTool[] toolCategory;
    public bool destroyOnDisassemble = false;
    public bool showFireButton = false;
    public bool showCrosshair = false;
    public string fireMessage = "OnFire";


    // determines how the tool is dropped from hand
    public virtual void OnUnGrab(GameObject parentObj)
    {
        // Acts only if the tool is still a child of the releasing hand, so stray calls do nothing.
        if (transform.parent == parentObj.transform)
        {
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                c.enabled = true;
            }
        
            // get rid of parent
            transform.parent = null;

            // A Disassemble component is required on the tool here.
            Disassemble disassembleScript = GetComponent<Disassemble>();

            // rigidbody
            disassembleScript.OnDisassemble();
            disassembleScript.OnDisassemble();
            disassembleScript.WakeUp();

            // A body is created only when none exists and only if PrepRigidbody is present.
            if (!GetComponent<Rigidbody>())
            {
                // made callibrated
                PrepRigidbody prep = GetComponent<PrepRigidbody>();
                if(prep)
                {
                    prep.CreateRigidbody();
                }
            }

            // make physical
            Rigidbody[] allRigidbodies = GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody c in allRigidbodies)
            {
                if (c)
                {
                    c.useGravity = true;
                    c.isKinematic = false;
                    c.constraints = RigidbodyConstraints.None;
                }
            }

            // The hand's SteamVRMouseOrbit.OnDestroyFixedJoint removes its joint if that joint
            // holds this tool.
            parentObj.SendMessage("OnDestroyFixedJoint", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
