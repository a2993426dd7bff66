/*
 * Each frame, copies this object's pose onto a target, stopping while the target is disassembled.
 */
using UnityEngine;

public class ObjectFollower : MonoBehaviour
{
	/// <summary>
	/// This field hides the inherited gameObject, so every use below means the target.
	/// </summary>
	public GameObject gameObject ;
	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
		Disassemble disassemble= gameObject.GetComponent<Disassemble>();
		if (disassemble&&disassemble.GetDisassembleState()==DisassembleState.Disassembled)
		{
			return;
		}
		Rigidbody rigidbody=gameObject.GetComponent<Rigidbody>();
		if (rigidbody)
		{
			// A target with a Rigidbody is moved through physics rather than by setting its
			// transform.
			rigidbody.MovePosition(transform.position);
			rigidbody.MoveRotation(transform.rotation);
		}
		else
		{
			gameObject.transform.position=transform.position;
			gameObject.transform.rotation=transform.rotation;
		}
	}
}
