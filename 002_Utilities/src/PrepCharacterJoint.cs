/*
 * Holds CharacterJoint settings as plain fields and applies them only when OnRigidbodyCreated is
 * called, the message name PrepRigidbody sends to its listeners after making a body. The joint is
 * set up only if this object and connectedBodyObject both have a Rigidbody by then. An existing
 * CharacterJoint is reused, so calling again overwrites its settings instead of adding a second
 * joint.
 */
using UnityEngine;

public class PrepCharacterJoint: MonoBehaviour
{
	public bool enableProjection;
	/// <summary>
	/// Each limit Vector3 packs one SoftJointLimit: x is bounciness, y is contactDistance, z is the
	/// limit itself, so (0, 0, 45) means a 45 degree limit with no bounce.
	/// </summary>
	public Vector3 highTwistLimit;
	public Vector3 lowTwistLimit;
	public float projectionAngle;
	public float projectionDistance;
	public Vector3 swing1Limit;
	public Vector3 swing2Limit;
	public Vector3 swingAxis;
	/// <summary>
	/// Each spring Vector2 packs one SoftJointLimitSpring: x is damper, y is spring.
	/// </summary>
	public Vector2 swingLimitSpring;
	public Vector2 twistLimitSpring;
	
	public Vector3 anchor;
	public bool autoConfigureConnectedAnchor;
	public Vector3 axis;
	public float breakForce;
	public float breakTorque;
	public Vector3 connectedAnchor;
	public GameObject connectedBodyObject;
	public bool enableCollision;
	public bool enablePreprocessing;

    public void OnRigidbodyCreated()
    {
		// Without both bodies the call does nothing, so it must come after the connected object's
		// Rigidbody exists; connectedBodyObject must be assigned for this check to run.
		if (GetComponent<Rigidbody>() && connectedBodyObject.GetComponent<Rigidbody>())
		{
			CharacterJoint characterJoint = gameObject.GetComponent<CharacterJoint>();
			
			if (!characterJoint)
			{
				characterJoint = gameObject.AddComponent<CharacterJoint>();
			}
			
			// SoftJointLimit and SoftJointLimitSpring are structs, so one local of each is
			// refilled and assigned four and two times; each assignment copies it, and later edits
			// do not change limits already set.
			SoftJointLimit softJointLimit = new SoftJointLimit();
			SoftJointLimitSpring softJointLimitSpring = new SoftJointLimitSpring();
			
			characterJoint.enableProjection = enableProjection;
			
			softJointLimit.bounciness = highTwistLimit.x;
			softJointLimit.contactDistance = highTwistLimit.y;
			softJointLimit.limit = highTwistLimit.z;
			characterJoint.highTwistLimit = softJointLimit;
			
			softJointLimit.bounciness = lowTwistLimit.x;
			softJointLimit.contactDistance = lowTwistLimit.y;
			softJointLimit.limit = lowTwistLimit.z;
			characterJoint.lowTwistLimit = softJointLimit;
			
			characterJoint.projectionAngle = projectionAngle;
			characterJoint.projectionDistance = projectionDistance;
			
			softJointLimit.bounciness = swing1Limit.x;
			softJointLimit.contactDistance = swing1Limit.y;
			softJointLimit.limit = swing1Limit.z;
			characterJoint.swing1Limit = softJointLimit;
			
			softJointLimit.bounciness = swing2Limit.x;
			softJointLimit.contactDistance = swing2Limit.y;
			softJointLimit.limit = swing2Limit.z;
			characterJoint.swing2Limit = softJointLimit;
			
			characterJoint.swingAxis = swingAxis;
			
			softJointLimitSpring.damper = swingLimitSpring.x;
			softJointLimitSpring.spring = swingLimitSpring.y;
			characterJoint.swingLimitSpring = softJointLimitSpring;
			
			softJointLimitSpring.damper = twistLimitSpring.x;
			softJointLimitSpring.spring = twistLimitSpring.y;
			characterJoint.twistLimitSpring = softJointLimitSpring;
			
			characterJoint.anchor = anchor;
			characterJoint.autoConfigureConnectedAnchor = autoConfigureConnectedAnchor;
			characterJoint.axis = axis;
			characterJoint.breakForce = breakForce;
			characterJoint.breakTorque = breakTorque;
			characterJoint.connectedAnchor = connectedAnchor;
			// The body is looked up again here rather than cached, so it is whichever Rigidbody
			// the connected object holds at call time.
			characterJoint.connectedBody = connectedBodyObject.GetComponent<Rigidbody>();
			characterJoint.enableCollision = enableCollision;
			characterJoint.enablePreprocessing = enablePreprocessing;
		}
    }
}
