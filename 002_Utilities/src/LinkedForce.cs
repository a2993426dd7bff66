/*
 * Turns linked rotation or movement messages into forces on this object's Rigidbody, creating one
 * through PrepRigidbody when needed. Each message stores its delta and applies the one-off force
 * and torque at once. FixedUpdate then keeps adding the constant vectors scaled by the last delta,
 * and starts or stops an attached AudioSource by speed. All of this halts once the part is
 * disassembled or canOn is cleared by touching an object in disableOnCollisionWith.
 */
using UnityEngine;

public class LinkedForce : MonoBehaviour {

	public Vector3 linkedForceDirection;
	public Vector3 linkedTorqueDirection;
	public Vector3 linkedConstantForceDirection;
	public Vector3 linkedConstantTorqueDirection;
    public GameObject[] disableOnCollisionWith = new GameObject[0];

    private Disassemble dis;
	/// <summary>
	/// Last delta received. FixedUpdate reapplies it every step until a new message replaces it,
	/// and does nothing while it is 0.
	/// </summary>
	private float delta;
    /// <summary>
    /// Cleared by OnTriggerEnter and never set back here; while it is false, both messages and
    /// FixedUpdate do nothing.
    /// </summary>
    public bool canOn = true;

    // Use this for initialization
    protected void Start () {
		dis = GetComponent<Disassemble> ();
	}
	
	public void OnLinkedRotation(float angle)
	{
        if (!canOn)
            return;
		delta = angle;
		UseTheForce ();
	}

	public void OnLinkedMovement(float dist)
	{
        if (!canOn)
            return;
		delta = dist;
		UseTheForce ();
	}

	public void FixedUpdate()
	{
        if (!canOn)
            return;

        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().Stop();
            }
            return;
        }

		// Example: a constant force of (0,0,2) with delta 0.5 adds a relative force of (0,0,1)
		// every physics step. Constant torque is applied only when the constant force is nonzero.
		if (linkedConstantForceDirection != Vector3.zero && Mathf.Abs(delta) > 0f) {
			if (GetComponent<Rigidbody> () == null) {
				PrepRigidbody prep = GetComponent<PrepRigidbody> ();
				if (prep == null) 
					return;
				prep.CreateRigidbody ();
			}
			if (GetComponent<Rigidbody> ().isKinematic == false) {
				GetComponent<Rigidbody> ().AddRelativeForce (linkedConstantForceDirection * delta);
				GetComponent<Rigidbody> ().AddRelativeTorque (linkedConstantTorqueDirection * delta);
			}
            // Audio only when rigidbody not kinematic and velocity
            if (GetComponent<AudioSource>())
            {
                // A speed above 0.1 starts the sound and a lower speed stops it; this runs even
                // when the body is kinematic.
                if (GetComponent<Rigidbody>().velocity.magnitude > 0.1f)
                {
                    if (!GetComponent<AudioSource>().isPlaying)
                    {
                        GetComponent<AudioSource>().Play();
                    }
                }
                else
                {
                    if (GetComponent<AudioSource>().isPlaying)
                    {
                        GetComponent<AudioSource>().Stop();
                    }
                }
            }
		}
	}

    public void OnTriggerEnter(Collider other)
    {
        foreach (GameObject obj in disableOnCollisionWith)
        {
            if (other.gameObject == obj)
            {
                print("linked force disable");
                if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
                {
                    GetComponent<AudioSource>().Stop();
                }
                canOn = false;
                break;
            }
        }
    }

    /// <summary>
    /// The one-off force and torque use the fixed vectors without scaling them by the delta, and a
    /// zero vector skips its call.
    /// </summary>
    private void UseTheForce()
	{
		if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;

		if (GetComponent<Rigidbody> () == null) 
        {
            PrepRigidbody prep = GetComponent<PrepRigidbody>();
            if (prep == null)
                return;
            prep.CreateRigidbody ();
		}

		if (linkedForceDirection != Vector3.zero) 
        {
			GetComponent<Rigidbody> ().AddRelativeForce (linkedForceDirection);
		}
		
		if (linkedTorqueDirection != Vector3.zero) 
        {
			GetComponent<Rigidbody> ().AddRelativeTorque (linkedTorqueDirection);
		}
	}
}
