/*
 * Follows an upstream motor's broadcast angle like a gear: each OnLinkedMotor call turns this
 * object by the change in angle since the previous call and passes the same angle on to its own
 * listeners. SetColliders and SetDisassembleRenable arrive by SendMessage from the motor and are
 * relayed down the chain. Disassembly permanently stops both turning and relaying.
 */
using UnityEngine;

[AddComponentMenu("Objects/MotorLinked")]
public class MotorLinked : MonoBehaviour
{
	public GameObject[] motorListeners = new GameObject[0];
	public bool renableCollisionsOnDisassemble = true;
	public Vector3 linkedRotationDirection;

	private Vector3 linkedRotationMask;
	
	private Disassemble dis;
    
	bool init = false;
	float prevangle = 0.0f;
	float deltaangle = 0.0f;

	private bool canOn = true;

	// Use this for initialization
	void Start()
	{
		dis = GetComponent<Disassemble>();
		float x = linkedRotationDirection.x == 0 ? 1 : 0;
		float y = linkedRotationDirection.y == 0 ? 1 : 0;
		float z = linkedRotationDirection.z == 0 ? 1 : 0;
		this.linkedRotationMask = new Vector3(x, y, z);
	}

	public void OnLinkedMotor(float rotationAngle)
	{
		if (!this.canOn) return;

		if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled && !dis.isExploded)
		{
			return;
		}
		// The first call only records a baseline, so the object does not jump by the absolute
		// angle.
		if (!init)
		{
			prevangle = rotationAngle;
			init = true;
		}
		else if (prevangle != rotationAngle)
		{
			deltaangle += (rotationAngle - prevangle);
			// The amount turned is the change times the direction's length, keeping the sign of
			// the change: direction (0,2,0) and a change of 10 give 20 degrees about y, a
			// two-to-one ratio.
			Vector3 eulers = deltaangle * linkedRotationDirection;
			this.transform.localRotation *= Quaternion.AngleAxis(Mathf.Sign(deltaangle) * eulers.magnitude, linkedRotationDirection);
			deltaangle = 0.0f;
			prevangle = rotationAngle;
		}
		
		foreach (GameObject link in this.motorListeners)
		{
			if (link)
			{
				// Relays the upstream angle unchanged, not this object's own rotation.
				link.SendMessage("OnLinkedMotor", rotationAngle, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void SetColliders(bool colliderState)
	{
		foreach (Collider co in this.GetComponentsInChildren<Collider>())
		{


            // Searches the collider's object and its parents, so a part without its own
            // Disassemble uses the nearest ancestor's.
            Disassemble coDis = co.GetComponentInParent<Disassemble>();
            if (coDis && coDis.GetDisassembleState() == DisassembleState.Disassembled)
                continue;
            if (coDis && renableCollisionsOnDisassemble == false)
                coDis.renableCollisionsOnDisassemble = colliderState;



            if (co.GetComponent<Rigidbody>())
                Destroy(co.GetComponent<Rigidbody>());
            if (!co.isTrigger)
				co.enabled = colliderState;
		}

		foreach (GameObject link in this.motorListeners)
		{
			if (link)
			{
				link.SendMessage("SetColliders", colliderState, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void SetDisassembleRenable(bool colliderState)
	{
		foreach (Disassemble dis in this.GetComponentsInChildren<Disassemble>())
		{
			if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
				continue;
			if (dis && renableCollisionsOnDisassemble == false)
				dis.renableCollisionsOnDisassemble = colliderState;
		}

		foreach (GameObject link in this.motorListeners)
		{
			if (link)
			{
				link.SendMessage("SetDisassembleRenable", colliderState, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (distate != DisassembleState.Assembled)
		{
			this.canOn = false;
		}
	}
}
