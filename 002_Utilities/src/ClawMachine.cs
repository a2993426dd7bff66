/*
 * Drives a claw machine from arrow, joystick, touch and disassembly messages. Update adds the
 * arrow and joystick directions into a trolley X/Y position, clamps it, and sends it out as
 * OnLinkedMovement to the bracket, the gantry and the listener objects. Grab and retract only set
 * target values: a rope limit and a claw opening. Update then eases the rope's ConfigurableJoint
 * limits and the claw triangle toward those targets each frame. The grab-trigger callbacks
 * remember the last Rigidbody that entered, and a retract welds it to the claw with a FixedJoint.
 */
using UnityEngine;

[AddComponentMenu("Objects/Claw Machine")]
public class ClawMachine : MonoBehaviour {

    public GameObject trolleyBracket;
    public GameObject trolleyGantry;
    public GameObject stringRope;
    public GameObject clawBody;
    public GameObject clawTriangle;
    public Collider grabCollider;
    public GameObject joystick;
    public float leftLimit;
    public float rightLimit;
    public float forwardLimit;
    public float backLimit;
    public bool disableClaw;
    public bool disableX;
    public bool disableY;
    public GameObject[] xListeners;
    public GameObject[] yListeners;
    public GameObject[] stringMotorListeners;
    public AudioClip stringMotorSound;

    public bool canOn = true;
    public bool isOn = true;
    /// <summary>
    /// Either -1, 0 or 1, set by the left/right arrow handlers. forwardBack works the same way for
    /// the forward/back arrows.
    /// </summary>
    float leftRight;
    float trolleyX;
    float trolleyY;
    float trolleySpeed = 0.5f;
    float forwardBack;
    float joyLeftRight;
    float joyForwardBack;
    float clawOpening;
    Vector3 clawStartPos;
    Vector3 triangleStartPos;

    /// <summary>
    /// Only its limit value is used, as the target that Update moves every rope joint toward: 0.15
    /// after a grab and 0 after a retract.
    /// </summary>
    SoftJointLimit springLimit = new SoftJointLimit();
    GameObject grabbedObject;

    void Start()
    {
        clawStartPos = clawBody.transform.position - trolleyBracket.transform.position;
        // Reference height of the claw triangle; clawOpening is subtracted from this y to get its
        // target.
        triangleStartPos = clawTriangle.transform.localPosition;
    }

    public void OnLeftArrow(float deltatime)
    {
        if (!canOn || !isOn || disableX)
            return;

        // A positive value presses the key and any other value releases it. On release the
        // direction is cleared only if the opposite arrow hasn't taken over. For example, after
        // pressing left, then right, then releasing left, leftRight stays 1.
        if (deltatime > 0)
            leftRight = -1;
        else
        {
            if (leftRight != 1)
                leftRight = 0;
        }
    }

    public void OnRightArrow(float deltatime)
    {
        if (!canOn || !isOn || disableX)
            return;

        if (deltatime > 0)
            leftRight = 1;
        else
        {
            if (leftRight != -1)
                leftRight = 0;
        }
    }

    public void OnForwardArrow(float deltatime)
    {
        if (!canOn || !isOn || disableY)
            return;

        if (deltatime > 0)
            forwardBack = 1;
        else
        {
            if (forwardBack != -1)
                forwardBack = 0;
        }
    }

    public void OnBackArrow(float deltatime)
    {
        if (!canOn || !isOn || disableY)
            return;

        if (deltatime > 0)
            forwardBack = -1;
        else
        {
            if (forwardBack != 1)
                forwardBack = 0;
        }
    }

    public void OnGrab()
    {
        if (!canOn || !isOn || disableClaw)
            return;

        if (stringRope == null) return;

        // Over the rope joints, Update moves this target at 0.05 per second, so a rope at 0 needs
        // about three seconds to pay out fully.
        springLimit.limit = 0.15f;

        clawOpening = clawTriangle.GetComponent<Disassemble>().constrainDistance;
        FixedJoint fj = clawBody.GetComponent<FixedJoint>();
        if (fj)
        {
            // Removing the weld drops anything a previous retract attached before the claw opens
            // again.
            Destroy(fj);
        }
        PlayOneShot(stringMotorSound);
    }

    public void OnRetract()
    {
        if (!canOn || !isOn || disableClaw)
            return;
        if (stringRope == null) return;

        springLimit.limit = 0;

        clawOpening = 0;
        if(grabbedObject)
        {
            // The object counts as grabbed only if its pivot lies inside grabCollider's bounds.
            // Then an existing FixedJoint is reused or a new one is added. The claw also closes
            // only halfway, so it stays at half the opening.
            if (grabCollider.bounds.Contains(grabbedObject.transform.position))
            {
                FixedJoint fj = clawBody.GetComponent<FixedJoint>();

                if (fj == null)
                {
                    fj = clawBody.AddComponent<FixedJoint>();
                }
                fj.connectedBody = grabbedObject.GetComponent<Rigidbody>();

                clawOpening = clawTriangle.GetComponent<Disassemble>().constrainDistance / 2;
            }
        }

        PlayOneShot(stringMotorSound);
    }

    public void OnGrabEnter(Collider other)
    {
        // Only Rigidbody objects can be welded. Each new entry replaces the previous candidate.
        if (other.gameObject.GetComponent<Rigidbody>())
        {
            grabbedObject = other.gameObject;
        }
    }

    public void OnGrabExit(Collider other)
    {
        // Clears the candidate only when the object that leaves is the one being held, so exits of
        // other colliders don't lose it.
        if (other.gameObject == grabbedObject)
            grabbedObject = null;
    }

    public void OnLinkedRotationFree(Quaternion angle)
    {
        if (!canOn || !isOn) return;

        // The angle argument isn't read. Euler angles come back in 0..360, so values above 180 are
        // shifted to negative: 350 becomes -10.
        float x = joystick.transform.localEulerAngles.x;
        if (x > 180) x -= 360;
        float z = joystick.transform.localEulerAngles.z;
        if (z > 180) z -= 360;

        // Tilts up to half the joystick's rotationAngle act as a dead zone. Past it, the degree
        // value is clamped to ±1. With rotationAngle 20, a tilt of 15 degrees gives full speed 1.
        if (Mathf.Abs(x) > joystick.GetComponent<Disassemble>().rotationAngle / 2)
        {
            joyForwardBack = Mathf.Clamp(x, -1, 1);
        }
        else
        {
            joyForwardBack = 0;
        }
        if (Mathf.Abs(z) > joystick.GetComponent<Disassemble>().rotationAngle / 2)
        {
            // Z is negated so that the joystick's roll maps onto the same left/right sign
            // convention as the arrows.
            joyLeftRight = Mathf.Clamp(-z, -1, 1);
        }
        else
        {
            joyLeftRight = 0;
        }
        if (disableX) joyLeftRight = 0;
        if (disableY) joyForwardBack = 0;
    }

    public void OnDragStop()
    {
        if (joystick && !joystick.GetComponent<Disassemble>().GetDisassembled())
        {
            joystick.transform.localEulerAngles = Vector3.zero;
            joyLeftRight = joyForwardBack = 0;
        }
    }

    /// <summary>
    /// Touch toggles the claw: retract while it's lowered, grab while it's raised. The isOn argument
    /// is ignored.
    /// </summary>
    public void OnLinkedTouch(bool isOn)
    {
        // The limit shows the last command given, not the current rope length. A touch therefore
        // retracts after a grab even while the rope is still paying out. If the grab or retract
        // guards return early, the touch does nothing.
        if (springLimit.limit > 0)
        {
            OnRetract();
        }
        else
        {
            OnGrab();
        }
    }

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        if (distate == DisassembleState.Disassembled)
        {
            // Turns power off for good as far as this class goes, since none of its methods sets
            // canOn or isOn back to true.
            canOn = false;
            isOn = false;
        }
    }

    public void OnDisableXMovement(DisassembleState distate)
    {
        if (distate == DisassembleState.Disassembled)
        {
            disableX = true;
        }
    }

    public void OnDisableYMovement(DisassembleState distate)
    {
        if (distate == DisassembleState.Disassembled)
        {
            disableY = true;
        }
    }

    public void OnDisableClaw(DisassembleState distate)
    {
        if (distate == DisassembleState.Disassembled)
        {
            disableClaw = true;
        }
    }

    void Update()
    {
        // Only isOn is checked here. With canOn false but isOn true, the trolley still moves and
        // the rope and claw keep easing toward their last targets.
        if (!isOn) return;

        // Arrow and joystick inputs add together at 0.5 units per second each. Holding right while
        // the joystick also points right moves 1.0 unit per second, so 2 seconds adds 2 to
        // trolleyX before clamping.
        trolleyX += trolleySpeed * Time.deltaTime * leftRight;
        trolleyY += trolleySpeed * Time.deltaTime * forwardBack;

        trolleyX += trolleySpeed * Time.deltaTime * joyLeftRight;
        trolleyY += trolleySpeed * Time.deltaTime * joyForwardBack;

        trolleyX = Mathf.Clamp(trolleyX, leftLimit, rightLimit);
        trolleyY = Mathf.Clamp(trolleyY, backLimit, forwardLimit);

        if (trolleyBracket)
        {
            trolleyBracket.SendMessage("OnLinkedMovement", trolleyX, SendMessageOptions.DontRequireReceiver);
        }
        if (trolleyGantry)
        {
            trolleyGantry.SendMessage("OnLinkedMovement", trolleyY, SendMessageOptions.DontRequireReceiver);
        }
        foreach (GameObject xlistener in xListeners)
        {
            if (xlistener)
            {
                xlistener.SendMessage("OnLinkedMovement", trolleyX, SendMessageOptions.DontRequireReceiver);
            }
        }
        foreach (GameObject ylistener in yListeners)
        {
            if (ylistener)
            {
                ylistener.SendMessage("OnLinkedMovement", trolleyY, SendMessageOptions.DontRequireReceiver);
            }
        }

        // The motor hum uses the AudioSource on this object. It follows input, not actual motion,
        // so it still plays while the trolley is held at a limit.
        if (leftRight != 0 || forwardBack != 0 || joyLeftRight != 0 || joyForwardBack != 0)
        {
            if (!GetComponent<AudioSource>().isPlaying)
                GetComponent<AudioSource>().Play();
        }
        else
        {
            if (GetComponent<AudioSource>().isPlaying)
                GetComponent<AudioSource>().Stop();
        }

        if (stringRope)
        foreach (ConfigurableJoint joint in stringRope.GetComponentsInChildren<ConfigurableJoint>())
        {
            if (joint)
            {
                SoftJointLimit limit = joint.linearLimit;
                // Every ConfigurableJoint in the rope eases at 0.05 units per second toward the
                // current target, so all segments lengthen or shorten together.
                limit.limit = Mathf.MoveTowards(limit.limit, springLimit.limit, 0.05f * Time.deltaTime);
                joint.linearLimit = limit;
            }
        }

        if (!clawTriangle.GetComponent<Disassemble>().GetDisassembled())
        {
            Vector3 pos = clawTriangle.transform.localPosition;
            // The claw triangle moves down by clawOpening at 0.01 units per second. An opening of
            // 0.02 is reached in two seconds. The offset that results from its start position is
            // sent both to the Disassemble listeners and to the string motor listeners.
            pos.y = Mathf.MoveTowards(pos.y, triangleStartPos.y - clawOpening, 0.01f * Time.deltaTime);
            clawTriangle.transform.localPosition = pos;

            foreach (GameObject listener in clawTriangle.GetComponent<Disassemble>().listeners)
            {
                if (listener)
                {
                    listener.SendMessage("OnLinkedMovement", (triangleStartPos.y - pos.y), SendMessageOptions.DontRequireReceiver);
                }
            }

            foreach (GameObject stringMotorListener in stringMotorListeners)
            {
                if (stringMotorListener)
                {
                    stringMotorListener.SendMessage("OnLinkedRotation", (triangleStartPos.y - pos.y), SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    void PlayOneShot(AudioClip clip)
    {
        // A temporary child object with a fully 3D source, using linear rolloff, plays each clip
        // at the claw's position. It is destroyed after the clip's length, so overlapping grab and
        // retract sounds don't cut each other off.
        GameObject temp = new GameObject("String motor sound");
        AudioSource source = temp.AddComponent<AudioSource>();
        temp.transform.SetParent(transform, false);

        source.playOnAwake = false;
        source.clip = clip;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.spatialBlend = 1.0f;
        source.Play();
        GameObject.Destroy(temp, clip.length);
    }
}
