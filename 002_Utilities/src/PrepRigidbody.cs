/*
 * Adds a Rigidbody set up from inspector fields only when CreateRigidbody is called, either for
 * this object alone or, with recursive set, for it and every PrepRigidbody below it found at
 * Awake. After each body is made or found, every listener object receives OnRigidbodyCreated, so
 * components such as joints can attach once the body exists.
 */
using UnityEngine;

using System.Collections.Generic;

public class PrepRigidbody: MonoBehaviour
{
	public float mass = 1.0f;
	public float angularDrag = 0.05f;
	public float drag;
	public bool useGravity;
	public bool isKinematic;
	public RigidbodyInterpolation interpolation;
	public CollisionDetectionMode collisionDetection;
	public Vector3 centerOfMass;
	
	/// <summary>
	/// Index 0, 1 and 2 stand for the X, Y and Z axes; both arrays need at least three entries or
	/// the freeze checks throw.
	/// </summary>
	public bool[] freezePosition = new bool[3];
	public bool[] freezeRotation = new bool[3];
	
	public bool recursive;
	
	public GameObject[] listeners = new GameObject[0];
	
	private List<PrepRigidbody> initialChildren = new List<PrepRigidbody>();
	
	/// <summary>
	/// The list is taken once here and includes this object's own component, so PrepRigidbody
	/// components added later are not reached by a recursive create.
	/// </summary>
	private void Awake()
	{
		foreach (PrepRigidbody prb in GetComponentsInChildren<PrepRigidbody>())
		{
			initialChildren.Add(prb);
		}
	}
	
	public Rigidbody CreateRigidbody()
	{
		if (!recursive)
		{
			return DoCreateRigidbody();
		}
		
		Rigidbody rb = null;
		
		foreach (PrepRigidbody prb in initialChildren)
		{
			// Entries destroyed since Awake test false and are skipped.
			if (!prb)
				continue;
			
			if (prb.transform == transform || prb.transform.IsChildOf(transform))
			{
				Rigidbody thisRb = prb.DoCreateRigidbody();
					
				if (prb.gameObject == gameObject)
				{
					rb = thisRb;
				}
			}
		}
		
		// Only this object's own body is returned; null if its component was not in the Awake
		// list.
		return rb;
	}
	
	Rigidbody DoCreateRigidbody()
	{
		Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
		
		// An existing Rigidbody is left as it is, so the fields apply only to a newly added body,
		// yet listeners are told either way.
		if (!rigidbody)
		{
			rigidbody = gameObject.AddComponent<Rigidbody>();
			
			rigidbody.mass = mass;
			rigidbody.drag = drag;
			rigidbody.angularDrag = angularDrag;
			
			rigidbody.useGravity = useGravity;
			rigidbody.isKinematic = isKinematic;
			rigidbody.interpolation = interpolation;
			rigidbody.collisionDetectionMode = collisionDetection;
			
			// A zero vector keeps the center of mass Unity computes from the colliders.
			if (centerOfMass != Vector3.zero)
			{
				rigidbody.centerOfMass = centerOfMass;
			}
			
			if (freezePosition[0])
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezePositionX;
			}
			
			if (freezePosition[1])
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
			}
			
			if (freezePosition[2])
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezePositionZ;
			}
			
			if (freezeRotation[0])
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezeRotationX;
			}
			
			if (freezeRotation[1])
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezeRotationY;
			}
			
			if (freezeRotation[2])
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ;
			}
		}
		
		// Listeners are told on every call, so a second create sends the message again.
		foreach (GameObject go in listeners)
		{
			if (go)
			{
				go.SendMessage("OnRigidbodyCreated", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		return rigidbody;
	}
}
