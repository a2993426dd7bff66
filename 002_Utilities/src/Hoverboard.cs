/*
 * Drives a board from arrow-key and touch messages. The On*Arrow handlers only record intent in
 * tempSteer, acceleration, forwardTime and backTime, and FixedUpdate turns that intent into motion
 * of tankBody on each physics step. FixedUpdate first re-derives canOn from the drive wheels and
 * prerequisites. It then integrates a local velocity with drag and a top-speed cap, moves and
 * turns tankBody in world space, and spins each assembled wheel to match. Crash and disassembly
 * messages clear both isOn and canOn, and only OnLinkedTouch can set isOn again, which needs
 * canOn.
 */
using UnityEngine;

[AddComponentMenu("Objects/Hoverboard")]
public class Hoverboard : MonoBehaviour
{
	/// <summary>
	/// Per-wheel settings read by FixedUpdate: the axis to spin about, the radius that turns travel
	/// into degrees, whether the wheel counts toward canOn, and which side it sits on for reversing
	/// spin while steering.
	/// </summary>
	[System.Serializable]
	public class HoverboardWheel
	{
		public Disassemble wheel;
		public Vector3 rotateDirection;
		public float radius;
		public bool isDriveWheel;
		/// <summary>
		/// Compared exactly with Vector3.left and Vector3.right, so any other value leaves this
		/// wheel's spin unflipped while steering.
		/// </summary>
		public Vector3 leftOrRight = Vector3.left; 
	}
	
	public GameObject tankBody;
	public LED leftLight;
	public LED rightLight;
	public HoverboardWheel[] wheels;
	/// <summary>
	/// Checked against relativeVelocity.z divided by Time.deltaTime, so it is in units per second.
	/// </summary>
	public float topSpeed;
	/// <summary>
	/// Local direction of travel. A zero vector disables driving and sound handling in FixedUpdate,
	/// and the sign of its z sets the sense of wheel spin.
	/// </summary>
	public Vector3 forwardDirection;
	public bool canOn = true;
	/// <summary>
	/// Starts true, so the board runs without a touch message; FixedUpdate does nothing while this
	/// is false.
	/// </summary>
	public bool isOn = true;
	public float steerMultiplier;
	public Disassemble[] prerequisites;
	public Transform rotationPoint;
	/// <summary>
	/// Local up of tankBody; the board counts as grounded only while this axis is within 60 degrees
	/// of world up (dot above 0.5).
	/// </summary>
	public Vector3 carUpAxis;
	public AudioClip motorStartSound;
	public AudioClip onSound; 
	
	public float accelerationMultiplier = 1;
	public float turnRadiusMultiplier = 1;
	public float turnSpeedMultiplier = 1;
	/// <summary>
	/// Fraction of relativeVelocity removed each physics step, so 0.01 takes off 1%.
	/// </summary>
	public float dragMultiplier = 0.01f;
	
	float steer;
	/// <summary>
	/// Steering input: -1 is left, 1 is right and 0 is none. It drives turning, wheel flipping and
	/// the motor sound.
	/// </summary>
	float tempSteer;
    float acceleration;  
	bool isGrounded;
	/// <summary>
	/// Displacement per step in tankBody's local space, so z divided by Time.deltaTime gives speed.
	/// </summary>
	Vector3 relativeVelocity;
    /// <summary>
    /// Last deltatime given to the forward and back handlers. A nonzero value means that key is
    /// held, which lets releasing one key leave the other key's acceleration in place.
    /// </summary>
    float forwardTime = 0f;
    float backTime = 0f;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	public void OnLinkedTouch(bool onState)
	{
		// Turning on needs the board off and canOn; it plays onSound and lights both LEDs.
		if(!isOn && onState && canOn)
		{
			GetComponent<AudioSource>().PlayOneShot(onSound);
			rightLight.OnLinkedTouch(true);
			leftLight.OnLinkedTouch(true);
			isOn = onState;
		}
		// Turning off stops any playing motor sound and darkens both LEDs.
		if(isOn && !onState)
		{
			if(GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
				GetComponent<AudioSource>().Stop();
			rightLight.OnLinkedTouch(false);
			leftLight.OnLinkedTouch(false);
			isOn = onState;
		}
	}
	
	public void OnRightArrow( float deltatime )
	{
		if (!canOn || !isOn)
			return;
		
		// A deltatime above zero is a press and anything else is a release; the right LED goes
		// dark while steering right.
		if(deltatime > 0)
		{
			tempSteer = 1f;
			rightLight.OnLinkedTouch(false);
		}
		else if (tempSteer != -1)
		{
			// A release clears steering only if left is not the current input, so letting go of
			// right while left is held keeps the left turn.
			tempSteer = 0;
			rightLight.OnLinkedTouch(true);
		}
	}

	public void OnLeftArrow( float deltatime )
	{
		if (!canOn || !isOn)
			return;
		
		if(deltatime > 0)
		{
			tempSteer = -1f;
			leftLight.OnLinkedTouch(false);
		}
		else if (tempSteer != 1)
		{
			// Same rule mirrored: releasing left keeps a right turn that is in progress.
			tempSteer = 0;
			leftLight.OnLinkedTouch(true);
		}
	}
	
	public void OnForwardArrow( float deltatime )
	{
		if (!canOn || !isOn)
			return;
	
		if(deltatime > 0)
		{
			// Vroom sound!
			if( acceleration == 0f )
				GetComponent<AudioSource>().PlayOneShot(motorStartSound);

			// The start sound above plays only when acceleration was zero, so holding the key does
			// not retrigger it.
			acceleration = accelerationMultiplier;
			if( steer == 0 ) 
				steer = 0.001f;
		}		
		else if (backTime == 0f)
		{
			// Releasing forward zeroes acceleration only while back is not held.
			acceleration = 0;
		}
		// Stored after the branch so the back handler's release can tell whether forward is still
		// held.
		forwardTime = deltatime;
	}
	
	public void OnBackArrow( float deltatime )
	{
		if (!canOn || !isOn)
			return;
		
		if(deltatime > 0)
		{
			acceleration = -accelerationMultiplier;
			// Back also copies the steering input into steer, falling back to 0.001 when there is
			// none.
			steer = steerMultiplier * tempSteer;
			if( steer == 0 ) 
				steer = 0.001f;
		}
		else if (forwardTime == 0f) 
		{
			acceleration = 0;
		}
		backTime = deltatime;
	}
	
	// Update is called once per frame
	void Update () 
	{
		//see if you are picked up and set your position to there - this is only if you want to pick up your hover board outside the clamp state
		if(tankBody)
			transform.position = tankBody.transform.position;
	}
	
	void FixedUpdate ()
	{	
		if (!isOn)
			return;
			
		// Any non-kinematic child Rigidbody skips the whole step.
		Rigidbody[] rigidBodyArray = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in rigidBodyArray)
		{
			if (!rb.isKinematic)
				return;
		}
		
		// canOn is recomputed each step. It is true if at least one drive wheel is assembled, and
		// then false again if any prerequisite is disassembled.
		canOn = false;
		foreach (HoverboardWheel wheel in wheels)
		{
			if (wheel.isDriveWheel && wheel.wheel.GetDisassembleState() == DisassembleState.Assembled)
			{
				canOn = true;
				break;
			}
		}
		
		foreach (Disassemble d in prerequisites)
		{							
			if (d.GetDisassembleState() == DisassembleState.Disassembled)
			{
				canOn = false;
				break;
			}
		}
		
		if (Vector3.Dot(tankBody.transform.TransformDirection(carUpAxis), Vector3.up) > 0.5f)
			isGrounded = true;
		else
			isGrounded = false;
						
		// Stops the motor sound as soon as the board can no longer run, even while it is not
		// grounded.
		if (!canOn && GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)      
			GetComponent<AudioSource>().Stop();
		
		if (canOn && forwardDirection != Vector3.zero)
		{
			if (isGrounded)
			{
				// Adds acceleration along forwardDirection for this step, minus drag. For example,
				// z 0.1, acceleration 1, forwardDirection (0,0,1), dt 0.02 and drag 0.01 give 0.1
				// + 0.02 - 0.001 = 0.119.
				Vector3 nextVelocity = relativeVelocity + ( acceleration * forwardDirection * Time.deltaTime ) - ( dragMultiplier * relativeVelocity );
				// The new value is kept only below topSpeed; otherwise the old velocity stays, so
				// drag does not apply at the cap either.
				if(Mathf.Abs((nextVelocity.z / Time.deltaTime)) < topSpeed)
					relativeVelocity = nextVelocity;
				// Speeds at or below 0.1 per second snap to rest, because proportional drag alone
				// never reaches zero.
				if (Mathf.Abs(relativeVelocity.z / Time.deltaTime) <= 0.1f)
					relativeVelocity = Vector3.zero;
								
				Vector3	globalVelocity = tankBody.transform.TransformDirection( relativeVelocity );
				// Flattening onto the horizontal plane keeps driving from lifting or sinking the
				// body.
				globalVelocity = Vector3.ProjectOnPlane(globalVelocity, Vector3.up);
				tankBody.transform.Translate( globalVelocity, Space.World);
				
				float turnSpeed = turnSpeedMultiplier * Mathf.Abs(tempSteer);
				// Pivots about a point turnRadiusMultiplier along tankBody's right, on the
				// steering side, with turnSpeedMultiplier taken as radians per second. With
				// tempSteer 0 the angle is 0.
				tankBody.transform.RotateAround( rotationPoint.transform.position + tankBody.transform.right * turnRadiusMultiplier * Mathf.Sign(tempSteer), Vector3.up, turnSpeed * Mathf.Rad2Deg * Time.deltaTime * Mathf.Sign(tempSteer));
				
				foreach (HoverboardWheel wl in wheels)
				{
					if (wl.wheel.GetDisassembleState() == DisassembleState.Assembled)
					{
						// The flippers reverse the spin of the inner wheels: left wheels when
						// steering left, right wheels when steering right.
						float leftFlipper = 1;
						float rightFlipper = 1;
						if (tempSteer != 0)
						{
							if (tempSteer == -1)
								leftFlipper = -1f;
							if (tempSteer == 1)
								rightFlipper = -1;
						}															
						// Degrees are arc length over radius. For example, z 0.05 per step with
						// radius 0.5 is 0.1 rad, about 5.7 degrees.
						float spinSpeed = ((Mathf.Sign(forwardDirection.z) * relativeVelocity.z) / wl.radius) * Mathf.Rad2Deg;
						// Turning in place with neither drive key held spins the wheels a fixed 5
						// degrees per step.
						if (tempSteer != 0 && forwardTime == 0 && backTime == 0)
							spinSpeed = 5f;
						if (wl.leftOrRight == Vector3.left)
						spinSpeed *= leftFlipper;
						if (wl.leftOrRight == Vector3.right)
						spinSpeed *= rightFlipper;

						if (Mathf.Abs(spinSpeed) > 0.01f)
							wl.wheel.gameObject.transform.Rotate(wl.rotateDirection, spinSpeed);
					}
				}
			}
			
			if (GetComponent<AudioSource>())
			{
				// The motor sound starts while steering, or while a drive key is held at more than
				// 0.1 per second.
				if ((tempSteer != 0 || ((forwardTime != 0 || backTime != 0) && Mathf.Abs(relativeVelocity.z / Time.deltaTime) > 0.1f)) && !GetComponent<AudioSource>().isPlaying)
					GetComponent<AudioSource>().Play();
	
				// The sound stops once there is no steering and the speed is under 0.1 per second.
				if (tempSteer == 0 && Mathf.Abs(relativeVelocity.z / Time.deltaTime) < 0.1f && GetComponent<AudioSource>().isPlaying)
					GetComponent<AudioSource>().Stop();	
			}				
		}
	}

	public void OnLinkedCrash()
	{
		// FixedUpdate, which would re-derive canOn, returns early while isOn is false, so this
		// shutdown holds.
		isOn = false;
		canOn = false;
		if(GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
			GetComponent<AudioSource>().Stop();
		rightLight.OnLinkedTouch(false);
		leftLight.OnLinkedTouch(false);
	}
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		// Any state other than Assembled shuts the board down, the same as a crash.
		if(distate != DisassembleState.Assembled)
		{
			isOn = false;
			canOn = false;
			if(GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
				GetComponent<AudioSource>().Stop();
			rightLight.OnLinkedTouch(false);
			leftLight.OnLinkedTouch(false);
		}	
	}	
}
