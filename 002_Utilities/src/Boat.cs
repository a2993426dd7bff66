using UnityEngine;

/// <summary>
/// Boat.
/// 
/// A boat floats on the surface of the water. It steers left/right through Left/Right arrow keys
/// and throttles forward/backward through Up/Down arrow keys.
/// 
/// This object must have Disassemble components on its component for proper function;
/// Its component objects will automatically added if missing.
/// Required components
/// - Disassemble
/// - Prerequisites
/// - Propeller
/// - Rudder
/// - Rigidbody
/// - PrepRigidbody
/// 
/// Do not modify unless you know/ are comfortable with programming in Unity3D and OpenGL.
/// </summary>
[AddComponentMenu("Objects/Boat")]
public class Boat : MonoBehaviour
{
	/// <summary>
	/// Once false, FixedUpdate returns at once; only Stop and the part checks clear it, and nothing
	/// in this class sets it back.
	/// </summary>
	public bool canOn = true;

    // Configure propeller
    [System.Serializable]
    public class Propeller
    {
        // Propeller
        public Disassemble propeller;

        // Rotate direction
        public Vector3 rotateDirection;
    }
    
    // Left, center, right propeller
    public Propeller leftPropeller;
    public Propeller centerPropeller;
    public Propeller rightPropeller;

    // Boat rudder
    public Disassemble rudder;

    // Front or back direction of boat
    public Vector3 forwardDirection;
	
	// Prerequisite object
	public Disassemble[] prerequisites;
	
	// Y axis direction of boat in world space
	public Vector3 boatUpAxis;

    // Steering wheel
	public GameObject steering;
    
    // Left throttle
    public GameObject leftThrottleObj;
    
    // Right throttle
    public GameObject rightThrottleObj;
    
    // Steer value of Rotation Button
    private float steer;
    
    // Left throttle value
    private float leftThrottle;
    
	// Right throttle value
    private float rightThrottle;
	
	// Distinguish if the boat is placed on the ground
	private bool isGrounded;
    
	// Loading
	private void Start()
	{
	}

    // Right arrow key control
    public void OnRightArrow(float deltatime)
    {
        // Rudder and steering wheel rotation control
        if (deltatime > 0)
        {
            // Each step is 5 times deltatime, and a step is refused if it would reach 360 in
            // magnitude, so steer stays inside (-360, 360).
            if (Mathf.Abs(steer + 5 * deltatime) < 360)
            {
                steer += 5 * deltatime;
                // Steering wheel and rudder get the same accumulated angle; receivers without
                // OnLinkedRotation are ignored.
                steering.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
                rudder.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Throttle rotation control
        HandleThrottle(deltatime, -deltatime);
    }

	// Left arrow key control
    public void OnLeftArrow(float deltatime)
    {
        // Rudder and steering wheel rotation control
        if (deltatime > 0)
        {
            if (Mathf.Abs(steer - 5 * deltatime) < 360)
            {
                steer -= 5 * deltatime;
                steering.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
                rudder.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
            }

            // Throttle rotation control
            HandleThrottle(-deltatime, deltatime);
        }
    }

	// Up arrow key control
    public void OnForwardArrow(float deltatime)
    {
        if (deltatime > 0)
        {
            // Both throttles move together to drive straight forward.
            HandleThrottle(deltatime, deltatime);
        }
    }

	// Down arrow key control
    public void OnBackArrow(float deltatime)
    {
        if (deltatime > 0)
        {
            // Both throttles move down together to drive in reverse.
            HandleThrottle(-deltatime, -deltatime);
        }
    }

    // Throttle directional vector handler
    private void HandleThrottle(float deltaleft, float deltaright)
    {
        // Left throttle rotation controller
        if (Mathf.Abs(leftThrottle + 5 * deltaleft) < 120)
        {
            // A step that would reach 120 is skipped, so each throttle stays inside (-120, 120);
            // at deltatime 0.02 one step is 0.1.
            leftThrottle += 5 * deltaleft;
            leftThrottleObj.SendMessage("OnLinkedRotation", leftThrottle, SendMessageOptions.DontRequireReceiver);
        }

        // Right throttle rotation controller
        if (Mathf.Abs(rightThrottle + 5 * deltaright) < 120)
        {
            rightThrottle += 5 * (deltaright);

            // Send the right throttle value to the right throttle object
            rightThrottleObj.SendMessage("OnLinkedRotation", rightThrottle, SendMessageOptions.DontRequireReceiver);
        }
    }

	// Left Button rotation angle collector
    public void OnLeftThrottleRotation(float angle)
    {
        // Throttle angles from the buttons are ignored once the boat has stopped, so the
        // propellers keep their last values.
        if (!canOn)
        {
            return;
        }
        leftThrottle = angle;
    }

    // Right Button rotation angle collector
    public void OnRightThrottleRotation(float angle)
    {
        if (!canOn)
        {
            return;
        }
        rightThrottle = angle;
    }

    // When the boat stops
    public void Stop()
    {
        // Cleared first so the following ticks return before anything can recreate the Rigidbody.
        canOn = false;

        // Stop boat engine sound
        if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Stop();
        }

        // Block boat physics
        if (GetComponent<Rigidbody>())
        {
            // Removing the body ends all physics for the boat; it is only recreated through
            // PrepRigidbody while canOn is true.
            Destroy(GetComponent<Rigidbody>());
        }
    }

    // Called every tick of physics engine
    void FixedUpdate()
    {
        // If the boat is designed to be on,
        if (!canOn)
        {
            return;
        }

        // The boat check if a part is missing during driving
        canOn = leftPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled ||
            centerPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled ||
            rightPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled;

        // Check if Repair completed
        foreach (Disassemble prerequisite in prerequisites)
        {
            // Any prerequisite part still disassembled keeps the boat from running.
            if (prerequisite.GetDisassembleState() == DisassembleState.Disassembled)
            {
                canOn = false;
                break;
            }
        }
		
		// Determine if it's placed upright on the ground
		if( Vector3.Dot( transform.TransformDirection(boatUpAxis), Vector3.up ) > 0.5f )
		{
			// A dot product above 0.5 means the boat's up axis is within 60 degrees of world up.
			isGrounded = true;
		}
		else
		{
			isGrounded = false;
		}
        
        // If each requirement is met,
        if (!canOn)
        {
            // Stopping is permanent, because canOn stays false and the check at the top returns on
            // every later tick.
            Stop();
            return;
        }
        
        // If there is a control of the boat, propeller and collider status control
        if (rightThrottle != 0 || leftThrottle != 0)
        {
			// Once either throttle is non-zero, all three propeller colliders are turned off;
			// nothing in this class turns them back on.
			leftPropeller.propeller.gameObject.GetComponent<Collider>().enabled = false;
            rightPropeller.propeller.gameObject.GetComponent<Collider>().enabled = false;
            centerPropeller.propeller.gameObject.GetComponent<Collider>().enabled = false;
        }

        // Handle engine
        if (forwardDirection != Vector3.zero)
        {
            if(Mathf.Abs(leftThrottle) > 0 || Mathf.Abs(rightThrottle) > 0)
            {
                // Rigidbody creation
                if (GetComponent<Rigidbody>() == null)
                {
                    // The body is created lazily on the first throttle input; without
                    // PrepRigidbody this tick ends before any force is applied.
                    PrepRigidbody prepRigidbody = GetComponent<PrepRigidbody>();
                    if (prepRigidbody == null)
                    {
                        return;
                    }
                    prepRigidbody.CreateRigidbody();
                }

                // Apply propeller forces when the body is simulated
                bool isKinematic = GetComponent<Rigidbody>().isKinematic;
                // Forces would have no effect on a kinematic body, so both the forces and the
                // propeller spin are skipped.
                if (!isKinematic)
                {
                    // Local velocity of the boat
                    Vector3 localVelocity = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);
                    
                    // Thrust applies only while upright; the propellers below still spin when the
                    // boat is tipped over.
                    if (isGrounded)
                    {
                        // Throttle left
                        if (Mathf.Abs(leftThrottle) > 0)
                        {
                            // The force grows with the throttle and is reversed by a negative
                            // throttle; it is applied at the propeller so that unequal throttles
                            // turn the boat.
                            GetComponent<Rigidbody>().AddForceAtPosition(transform.TransformDirection(leftThrottle * forwardDirection) * Time.deltaTime, leftPropeller.propeller.gameObject.transform.position);
                            Debug.DrawLine(leftPropeller.propeller.gameObject.transform.position, leftPropeller.propeller.gameObject.transform.position + transform.TransformDirection(forwardDirection.normalized), Color.red, 0f, false);
                        }

                        // Throttle right
                        if (Mathf.Abs(rightThrottle) > 0)
                        {
                            GetComponent<Rigidbody>().AddForceAtPosition(transform.TransformDirection(rightThrottle * forwardDirection) * Time.deltaTime, rightPropeller.propeller.gameObject.transform.position);
                            Debug.DrawLine(rightPropeller.propeller.gameObject.transform.position, rightPropeller.propeller.gameObject.transform.position + transform.TransformDirection(forwardDirection.normalized), Color.red, 0f, false);
                        }

                        // Rudder force
                        if (Mathf.Abs(leftThrottle) > 0 || Mathf.Abs(rightThrottle) > 0)
                        {
                            // Uses the mean of the absolute throttles, so this push always points
                            // along the rudder's forward and its direction comes only from the
                            // rudder's rotation.
                            GetComponent<Rigidbody>().AddForceAtPosition(rudder.transform.TransformDirection((Mathf.Abs(leftThrottle) + Mathf.Abs(rightThrottle)) / 2 * forwardDirection) * Time.deltaTime, rudder.transform.position);
                            Debug.DrawLine(rudder.transform.position, rudder.transform.position + rudder.transform.TransformDirection(forwardDirection.normalized), Color.green, 0f, false);
                        }
                    }

                    // Propeller rotation control - left
                    if (leftPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled)
                    {
                        // Spin per tick is 0.1 degree per throttle unit, so throttle 100 turns the
                        // propeller 10 degrees each fixed step.
                        leftPropeller.propeller.gameObject.transform.Rotate(leftPropeller.rotateDirection, 0.1f * leftThrottle);
                    }

                    // Propeller rotation control - right
                    if (rightPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled)
                    {
                        rightPropeller.propeller.gameObject.transform.Rotate(rightPropeller.rotateDirection, 0.1f * rightThrottle);
                    }

                    // Propeller rotation control - center
                    if (centerPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled)
                    {
						// The center propeller spins at the average of both throttles.
						centerPropeller.propeller.gameObject.transform.Rotate(centerPropeller.rotateDirection, (0.1f * leftThrottle + 0.1f * rightThrottle)/2);
                    }
                }
                
                // Engine sound control
                if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying)
                {
                    // The engine sound starts on the first throttle input and is only stopped by
                    // Stop.
                    GetComponent<AudioSource>().Play();
                }
            }
        }
    }
}
