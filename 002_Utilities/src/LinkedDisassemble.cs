/*
 * Reacts to linked-motion messages for a Disassemble component. linkedDisassembleMode selects
 * which one of OnLinkedMovement, OnLinkedRotation or OnDragStop is honoured, and the others return
 * at once. For a part already disassembled, a large enough motion or a drag stop gives it a
 * gravity-driven Rigidbody, created through PrepRigidbody when missing, and wakes it. Otherwise
 * the part is either disassembled outright or, with fullDisassemble off, only has its
 * canDisassemble permission set.
 */
using UnityEngine;

public class LinkedDisassemble : MonoBehaviour {

	/// <summary>
	/// Compared with the absolute delta using strict greater-than, so a delta exactly equal to this
	/// value does not trigger.
	/// </summary>
	public float thresholdDistance;
	public Disassemble dis;
	public string linkedDisassembleMode = "OnLinkedMovement";
    public bool fullDisassemble = true;

    // Use this for initialization
    protected void Start () {
		// A Disassemble assigned in the inspector is kept; otherwise the one on this object is
		// used.
		if(dis == null) {
			dis = GetComponent<Disassemble> ();
		}
	}
	
	/// <summary>
	/// Example with thresholdDistance 0.5: a delta of -0.7 has magnitude 0.7 and triggers, while a
	/// delta of 0.5 does not.
	/// </summary>
	public void OnLinkedMovement(float deltadist)
	{
		if (linkedDisassembleMode != "OnLinkedMovement")
			return;

        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            if (Mathf.Abs(deltadist) > thresholdDistance)
            {
                // Kinematic and gravity settings are applied only when the Rigidbody is newly
                // created; an existing body keeps its state and only WakeUp runs.
                if (!dis.gameObject.GetComponent<Rigidbody>())
                {
                    PrepRigidbody prep = dis.gameObject.GetComponent<PrepRigidbody>();
                    if (prep != null)
                    {
                        prep.CreateRigidbody();
                    }

                    dis.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                    dis.gameObject.GetComponent<Rigidbody>().useGravity = true;
                }
                dis.WakeUp();
            }
        }
        else
        {
            // With fullDisassemble off, canDisassemble follows each delta, so a later small delta
            // takes the permission away again.
            if (!fullDisassemble)
            {
                if (Mathf.Abs(deltadist) > thresholdDistance)
                {
                    dis.canDisassemble = true;
                }
                else
                {
                    dis.canDisassemble = false;
                }
            }
            else
            {
                if (Mathf.Abs(deltadist) > thresholdDistance)
                {
                    dis.OnDisassemble();
                    dis.OnDisassemble();
                }
            }
        }
	}

	/// <summary>
	/// Follows the same rules as OnLinkedMovement, applied to a rotation delta.
	/// </summary>
	public void OnLinkedRotation(float deltadist)
	{
		if (linkedDisassembleMode != "OnLinkedRotation")
			return;

        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            if (Mathf.Abs(deltadist) > thresholdDistance)
            {
                if (!dis.gameObject.GetComponent<Rigidbody>())
                {
                    PrepRigidbody prep = dis.gameObject.GetComponent<PrepRigidbody>();
                    if (prep != null)
                    {
                        prep.CreateRigidbody();
                    }

                    dis.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                    dis.gameObject.GetComponent<Rigidbody>().useGravity = true;
                }
                dis.WakeUp();
            }
        }
        else
        {
            if (!fullDisassemble)
            {
                if (Mathf.Abs(deltadist) > thresholdDistance)
                {
                    dis.canDisassemble = true;
                }
                else
                {
                    dis.canDisassemble = false;
                }
            }
            else
            {
                if (Mathf.Abs(deltadist) > thresholdDistance)
                {
                    dis.OnDisassemble();
                    dis.OnDisassemble();
                }
            }
        }
	}

	/// <summary>
	/// No threshold applies here, because the drag stopping is the trigger by itself. A newly
	/// created Rigidbody stays kinematic while the part reports its rigid body as paused.
	/// </summary>
	public void OnDragStop()
	{
		if (linkedDisassembleMode != "OnDragStop")
			return;

		if (dis) {
			if (dis.GetDisassembleState () == DisassembleState.Disassembled) {
                if (!dis.gameObject.GetComponent<Rigidbody>())
                {
                    PrepRigidbody prep = dis.gameObject.GetComponent<PrepRigidbody>();
                    if (prep != null)
                    {
                        prep.CreateRigidbody();
                    }

                    if (dis.GetRigidPaused())
                    {
                        dis.gameObject.GetComponent<Rigidbody>().isKinematic = true;
                    }
                    else
                    {
                        dis.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                    }
                    dis.gameObject.GetComponent<Rigidbody>().useGravity = true;
                }
                dis.WakeUp();
			} else {
				if (fullDisassemble) {
					dis.OnDisassemble ();	
					dis.OnDisassemble ();
				} else {
					// Unlike the motion handlers, this only grants the permission and never
					// withdraws it.
					dis.canDisassemble = true;
				}
			}
		}
	}
}
