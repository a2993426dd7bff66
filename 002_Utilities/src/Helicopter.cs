/*
 * Simulates a toy helicopter that is flown by key, pedal and analog-control messages while no
 * Rigidbody is attached. Input handlers record hold times and send clamped OnLinkedRotation angles
 * to the control-part objects. They also update shared state: tempSteer for roll, flyTime for
 * pitch, and acceleration with directCollective for lift. FixedUpdate reads that state each
 * physics step to climb, tilt and drift the transform, move from Starting to Started once the
 * rotors spin up, shut down after landing, and set engine pitch. A disassembled prerequisite halts
 * all of this and, if airborne, breaks the helicopter apart.
 */
using UnityEngine;

[AddComponentMenu("Objects/Helicopter")]
public class Helicopter : MonoBehaviour {
	
	public float accelerationMultiplier = 1.0f;
	public float turnRadiusMultiplier = 1.0f;
	public float turnSpeedMultiplier = 1.0f;
	public float dragMultiplier = 0.01f;
	public float topSpeed;
	public Vector3 forwardDirection;
	public float steerMultiplier;
	public Disassemble[] prerequisites;
	public Vector3 carUpAxis; 
	public Vector3 steerAxis;
	public float cyclicMultiplier;
	public float cyclicLimit;
	public float flyAngle = 45.0f;
	public GameObject[] cyclicX;
	public GameObject[] cyclicZ;
	public GameObject[] collectives;
	public GameObject[] propellers;
	public GameObject[] tailControls;
	public float minHeight;
	public float maxHeight;

	/// <summary>
	/// Stopped until a forward press or a raised collective starts the propellers, Starting until
	/// CheckRotorRpm passes in FixedUpdate, then Started; landing with no lift input returns it to
	/// Stopped.
	/// </summary>
	enum HelicopterState { Stopped, Starting, Started };
	HelicopterState state;
	/// <summary>
	/// Only read by FixedUpdate, which runs its flight step while steer is non-zero; hence the
	/// 0.00001 floor wherever it is assigned.
	/// </summary>
	float steer;
	/// <summary>
	/// Roll angle built up by the left and right arrows at 5 per unit of hold time, kept below
	/// flyAngle in magnitude.
	/// </summary>
	float tempSteer;
	float acceleration;
	/// <summary>
	/// Analog inputs from OnCyclic, OnCollective and the pedal-direct methods; a held key for the
	/// same axis clears them.
	/// </summary>
	float directCollective;
	float directCyclicX;
	float directCyclicY;
	float directRudderLeft;
	float directRudderRight;
	
	/// <summary>
	/// Per-step displacement; dividing by Time.deltaTime gives the speed compared against topSpeed
	/// and used for engine pitch.
	/// </summary>
	Vector3 relativeVelocity;
	
	float forwardTime;
	float backTime;
	float forwardCyclicTime;
	float backCyclicTime;
	float leftCyclicTime;
	float rightCyclicTime;
	float leftPedalTime;
	float rightPedalTime;
	/// <summary>
	/// Accumulated pitch angle, bounded by flyAngle like tempSteer.
	/// </summary>
	float flyTime;
	
	/// <summary>
	/// Forward hold time carried over from the moment the helicopter became Started, subtracted
	/// from later forward readings.
	/// </summary>
	float forwardModifier;
	
	Quaternion originalRotation;
	/// <summary>
	/// Set by FixedUpdate when above minHeight + 0.2, and used to disassemble the helicopter if a
	/// prerequisite is lost mid-air.
	/// </summary>
	bool isFlying;

	protected void Start () {

		originalRotation = transform.rotation;
	}

	// cyclic rotation from right pedal
	public void OnRightPedal(float deltatime){
		// A pressed pedal clears both direct rudder values; while released, the pedal time is the
		// direct rudder value alone.
		if(deltatime > 0)
			directRudderLeft = directRudderRight = 0;
		rightPedalTime = deltatime + directRudderRight;
		// Tail controls get the clamped pedal difference, e.g. cyclicMultiplier 10 and cyclicLimit
		// 30 with right 2 and left 0 gives 20, and right 5 gives 50 clamped to 30.
		foreach (GameObject gobj in tailControls) {
			if (gobj) {
				gobj.SendMessage ("OnLinkedRotation", Mathf.Clamp (cyclicMultiplier * (rightPedalTime - leftPedalTime), -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
			}
		}

		// skip if simulating rigidbody
		if (GetComponent<Rigidbody> () || !CheckPrerequisites () || state != HelicopterState.Started) {
			return;
		}
		
	}
	// cyclic rotation from left pedal
	public void OnLeftPedal(float deltatime){
		if(deltatime > 0 )
			directRudderLeft = directRudderRight = 0;
		// Only recorded here; the tail controls pick it up on the next OnRightPedal call.
		leftPedalTime = deltatime + directRudderLeft;

		// skip if simulating rigidbody
		if (GetComponent<Rigidbody> () || !CheckPrerequisites () || state != HelicopterState.Started) {
			return;
		}
		
	}
	// steer right or roll right
	public void OnRightArrow(float deltatime){
		rightCyclicTime = deltatime;
		// Only this handler moves the cyclicZ parts, using the difference of both arrow times.
		foreach (GameObject gobj in cyclicZ) {
			if (gobj) {
				gobj.SendMessage ("OnLinkedRotation", Mathf.Clamp (cyclicMultiplier * (rightCyclicTime - leftCyclicTime), -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
			}
		}

		// skip if simulating rigidbody
		if (GetComponent<Rigidbody> () || !CheckPrerequisites () || state != HelicopterState.Started) {
			return;
		}

		// E.g. tempSteer 40, flyAngle 45 and deltatime 2 give 50, which is rejected, so tempSteer
		// stays 40.
		float nextSteer = tempSteer + (5.0f * deltatime);
		
		if(deltatime > 0) {
			directCyclicX = 0;
			if(Mathf.Abs(nextSteer) < flyAngle)
				tempSteer = nextSteer;
		}
		else if(leftCyclicTime == 0) {
				// With both arrows released, the analog roll is added instead, under the same
				// flyAngle bound.
				nextSteer = tempSteer + directCyclicX;
				if(Mathf.Abs(nextSteer) < flyAngle)
					tempSteer = nextSteer;
		}
	}
	// steer left or roll left
	public void OnLeftArrow(float deltatime){
		leftCyclicTime = deltatime;
		
		// skip if simulating rigidbody
		if (GetComponent<Rigidbody> () || !CheckPrerequisites () || state != HelicopterState.Started) {
			return;
		}
		
		if (!CheckPrerequisites())
			return;
		
		float nextSteer = tempSteer - (5.0f * deltatime);
		
		if(deltatime > 0) {
			directCyclicX = 0;
			if(Mathf.Abs(nextSteer) < flyAngle)
				tempSteer = nextSteer;
		}
		else if(rightCyclicTime == 0) {
			nextSteer = tempSteer + directCyclicX;
			if(Mathf.Abs(nextSteer) < flyAngle)
				tempSteer = nextSteer;
		}
	}
	// forward cyclic or collective
	public void OnForwardArrow(float deltatime){
		// Forward doubles as cyclic and collective; the cyclicX parts tilt only while back is not
		// held.
		forwardCyclicTime = deltatime;
		if(backCyclicTime == 0) {
			foreach (GameObject gobj in cyclicX) {
				if (gobj) {
					gobj.SendMessage ("OnLinkedRotation", Mathf.Clamp (cyclicMultiplier * deltatime, -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		//skip if simulating rigidbody
		if (GetComponent<Rigidbody> () || !CheckPrerequisites ()) {
			acceleration = 0.0f;
			return;
		}

	
		//collective
		if (deltatime > 0) {
			
			//start
			if (state == HelicopterState.Stopped) {
				// The first forward press on a stopped helicopter spins up the propellers; lift is
				// applied only once FixedUpdate sets Started.
				foreach (GameObject gobj in propellers) {
					if (gobj) {
						gobj.SendMessage ("OnLinkedTouch", true, SendMessageOptions.DontRequireReceiver);
					}
				}
				state = HelicopterState.Starting;	
			}
			if (state == HelicopterState.Started) {
						//get acceleration
						acceleration = accelerationMultiplier;
						directCollective = 0;
	
						//get direction
						steer = steerMultiplier * tempSteer;
						// flyTime then grows by 5 × the forwardTime stored on the previous call,
						// e.g. forwardTime 1 adds 5, unless that would reach flyAngle.
						if (steer == 0) {
								steer = 0.00001f;
						}
						//flyTime
						if(Mathf.Abs(flyTime + 5.0f * forwardTime) < flyAngle)
							flyTime += 5.0f * forwardTime;
			}
		}	
		else{
			// On release, lift falls back to the analog collective and pitch to directCyclicY,
			// unless back is held.
			if(backTime == 0) {
				acceleration = directCollective;
				if(Mathf.Abs(flyTime + directCyclicY) < flyAngle)
					flyTime += directCyclicY;
			}
		}
		if(deltatime == 0)
			forwardModifier = 0;
		// E.g. becoming Started with a forward reading of 3 stores forwardModifier 3, so a later
		// reading of 4 gives forwardTime 1; a zero reading clears the modifier.
		forwardTime = deltatime - forwardModifier;
		if(backTime == 0) {
			foreach (GameObject gobj in collectives) {
				if (gobj) {
					gobj.SendMessage ("OnLinkedRotation", Mathf.Clamp (cyclicMultiplier * deltatime, -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	// backward cyclic or collective
	public void OnBackArrow(float deltatime){
		backCyclicTime = deltatime;
		if(forwardCyclicTime == 0) {
			foreach (GameObject gobj in cyclicX) {
				if (gobj) {
					gobj.SendMessage ("OnLinkedRotation", Mathf.Clamp (cyclicMultiplier * -deltatime, -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		// skip if simulating rigidbody
		if (GetComponent<Rigidbody> () || !CheckPrerequisites () || state != HelicopterState.Started) {
			acceleration = 0.0f;
			return;
		}

	
		// collective 1 key
		if (deltatime > 0) {
			// Back cuts lift and tilts pitch back by 5 × the previous backTime, within flyAngle.
			acceleration = 0;
			directCollective = 0;
	
			//get direction
			steer = steerMultiplier * tempSteer;
			if (steer == 0) {
					steer = 0.00001f;
			}
			if(Mathf.Abs(flyTime - 5.0f * backTime) < flyAngle)
				flyTime -= 5.0f * backTime;
		}
		else if(forwardTime == 0)
				acceleration = directCollective;			
		// Stored after use, so the pitch step above always uses the previous call's hold time.
		backTime = deltatime;
		
		if(forwardTime == 0) {
			foreach (GameObject gobj in collectives) {
				if (gobj) {
					gobj.SendMessage ("OnLinkedRotation", Mathf.Clamp (cyclicMultiplier * backTime, -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	/// <summary>
	/// Splits an analog rotation into roll and pitch inputs, e.g. 30 degrees about forward gives
	/// directCyclicX 2 and directCyclicY 0.
	/// </summary>
	public void OnCyclic(Quaternion rotation){
		float angleTotal;
		Vector3 axis;
		rotation.ToAngleAxis(out angleTotal, out axis);

		float xAmount = Vector3.Dot(axis, Vector3.forward);
		float zAmount = Vector3.Dot(axis, Vector3.left);

		directCyclicX = xAmount * angleTotal / 15.0f;
		directCyclicY = zAmount * angleTotal / 15.0f;

	}
	// collective up or down
	public void OnCollective(float angle){
		//skip if simulating rigidbody
		if (GetComponent<Rigidbody> () || !CheckPrerequisites ()) {
			acceleration = 0.0f;
			return;
		}

		// For example a 30 degree collective with multiplier 1 gives 2, so acceleration is 4; at -30 it is -4.
		directCollective = angle * accelerationMultiplier / 15.0f;
		if (steer == 0) {
			steer = 0.00001f;
		}
		acceleration = directCollective * Mathf.Abs(directCollective);
		//start
		if(angle > 0 && state == HelicopterState.Stopped) {
				print("collective: "+angle);
				// A raised collective starts a stopped helicopter the same way a forward press
				// does.
				foreach (GameObject gobj in propellers) {
					if (gobj) {
						gobj.SendMessage ("OnLinkedTouch", true, SendMessageOptions.DontRequireReceiver);
					}
				}
				state = HelicopterState.Starting;
		}
	}
	public void OnLeftPedalDirect(float angle){
		// E.g. a 20 degree pedal gives 0.5, added into the left pedal time on the next OnLeftPedal
		// call.
		directRudderLeft = angle / 40;
	}
	public void OnRightPedalDirect(float angle){
		directRudderRight = angle / 40;
	}
	
	/// <summary>
	/// Stops the rotors and breaks the helicopter apart when a linked part reports a crash.
	/// </summary>
	public void OnLinkedCrash() {
		if(GetComponent<Rigidbody>() == null) {		// don't send if simulating rigidbody
			
			// stop rotors
			foreach (GameObject gobj in propellers) {
				if (gobj) {
					gobj.SendMessage ("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
				}
			}

			// disassemble helicopter
			Disassemble dis = (Disassemble)GetComponent(typeof(Disassemble));
			if(dis) {
				// Called twice, so the part advances two disassemble steps in one call.
				dis.OnDisassemble();
				dis.OnDisassemble();
			}
		}
	}
	
	
	// delegate collision events to root - for when joint breaks
	protected void OnCollisionEnter(Collision collision) {
		// Forwards the collision once, to the first contact on a child collider whose Disassemble
		// has a finite collisionThreshold.
		foreach(ContactPoint contact in collision.contacts) {
			// Skips a contact on the root collider itself, which needs no forwarding.
			if(contact.thisCollider.gameObject == gameObject)
				continue;
			if(contact.thisCollider.transform.IsChildOf(transform) && contact.thisCollider.gameObject.GetComponent<Disassemble>() != null) {
				if(contact.thisCollider.gameObject.GetComponent<Disassemble>().collisionThreshold != Mathf.Infinity) {
					contact.thisCollider.gameObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
					break;
				}
			}
		}
	}

	void FixedUpdate () {
	// Once a Rigidbody exists, an engine sound that is at the resting pitch of 0.5 is stopped and
	// its AudioSource removed.
	if(GetComponent<Rigidbody>() && GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().pitch == 0.5f) {
			GetComponent<AudioSource>().Stop();
			Destroy(GetComponent<AudioSource>());
		}
		
		// don't do anything if components are disassembled
		if (!CheckPrerequisites ()) {
			// isFlying is cleared so losing a prerequisite breaks the helicopter only once.
			if(isFlying) {
				isFlying = false;
				Disassemble dis = (Disassemble)GetComponent(typeof(Disassemble));
				if(dis) {
					dis.OnDisassemble();
					dis.OnDisassemble();
				}
			}
			return;
		}
		
		// change state
		if (state == HelicopterState.Starting && CheckRotorRpm ()) {
			// The tiny non-zero forwardTime keeps the landing check below from stopping the
			// helicopter in the same step.
			state = HelicopterState.Started;
			forwardModifier = forwardTime;
			forwardTime = 0.0001f;
			flyTime = 0;
		}
		
		if (forwardDirection != Vector3.zero && Mathf.Abs(steer) > 0) {
		float dragMod = 0.0f;


		isFlying = transform.position.y > minHeight + 0.2f;

		if (!isFlying)
			dragMod = dragMultiplier;

		// On the ground with no lift input it shuts down: the rotors stop, roll and pitch reset,
		// and it levels out on its current heading.
		if (!isFlying && forwardTime == 0 && backTime == 0 && directCollective == 0 && state == HelicopterState.Started) {
			foreach (GameObject gobj in propellers) {
				if (gobj) {
					gobj.SendMessage ("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
				}
			}
			state = HelicopterState.Stopped;
			flyTime = 0;
			acceleration = 0;
			tempSteer = 0;
			originalRotation = Quaternion.AngleAxis(transform.rotation.eulerAngles.y, Vector3.up);
		}


		if (GetComponent<Rigidbody>()) {
				dragMod = 2.0f * dragMultiplier;
		}
		//set position
		float yTranslate = 0.1f * acceleration / accelerationMultiplier;
		float collectiveGravityModifier = 0;
		if(acceleration < 0.1f) {
			yTranslate = 0;
			collectiveGravityModifier = -0.04f * (0.1f-acceleration) / 0.1f;
		}
		
		// E.g. at y 1.9 with maxHeight 2, a 0.4 climb is cut to 0.1.
		if(transform.position.y + yTranslate < minHeight)
			yTranslate = minHeight - transform.position.y;
		if(transform.position.y + yTranslate > maxHeight)
			yTranslate = maxHeight - transform.position.y;
			
		if (!GetComponent<Rigidbody>() && state == HelicopterState.Started) {
			transform.Translate (0, yTranslate, 0, Space.World);
			if (isFlying) {
				transform.Translate (0, collectiveGravityModifier, 0, Space.Self);
				// Roll comes from tempSteer and pitch from flyTime, both signed by
				// forwardDirection.z; yaw adds the pedal difference to the current heading every
				// step.
				float zAngle = -1.5f * steerMultiplier * tempSteer * Mathf.Sign (forwardDirection.z);
				
				//Prevent the helicopter from exploding due to the NaN
				if (zAngle == 0) {
					zAngle = 0.00001f;
				}
				
				float xAngle = 1.5f * steerMultiplier * flyTime * Mathf.Sign (forwardDirection.z);
				float yAngle = 3.0f * steerMultiplier * (rightPedalTime - leftPedalTime);

				
				Vector3 angleChange = new Vector3 (xAngle, transform.localEulerAngles.y + yAngle, zAngle);
				transform.localEulerAngles = angleChange;
				
				// in-air translation
				if(Mathf.Abs(flyTime) > 5) {
					// Above 5 degrees of pitch it drifts 0.2 × sin(flyTime) along
					// forwardDirection, e.g. flyTime 30 gives 0.1, projected horizontally so
					// altitude is unchanged.
					Vector3 translate = transform.TransformDirection(0.2f * Mathf.Sin(flyTime * Mathf.Deg2Rad) * forwardDirection);
					transform.Translate(Vector3.ProjectOnPlane(translate, Vector3.up), Space.World);
				}
				if(Mathf.Abs(zAngle) > 0.01f) {
					Vector3 translate = transform.TransformDirection(-0.1f * zAngle, 0, 0) * Time.deltaTime;
					transform.Translate(Vector3.ProjectOnPlane(translate, Vector3.up), Space.World);
				}
			}

		}
		
		// An update whose speed would reach topSpeed is dropped and the old velocity kept;
		// near-zero speeds snap to zero.
		Vector3 newVel = relativeVelocity + (acceleration * forwardDirection * Time.deltaTime ) - dragMod * relativeVelocity;
		if (newVel.magnitude / Time.deltaTime < topSpeed) {
			relativeVelocity = newVel;
		}
		if (relativeVelocity.magnitude / Time.deltaTime <= 0.01f){
			relativeVelocity = Vector3.zero;
		}
		
		if(!GetComponent<Rigidbody>() && state == HelicopterState.Stopped) {
			// A stopped helicopter turns back toward originalRotation at 50 degrees per second.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, originalRotation, 50.0f * Time.deltaTime);
		}
		
		//helicopter sound
		if(GetComponent<AudioSource>()){
			if(!GetComponent<AudioSource>().isPlaying){
				GetComponent<AudioSource>().Play();
			}
			// E.g. half of topSpeed gives pitch 1.5, against 0.5 at rest.
			float pitchMod = 0.5f + 2.0f * (relativeVelocity.magnitude / Time.deltaTime) / topSpeed;
			if(GetComponent<AudioSource>().pitch != pitchMod){
				GetComponent<AudioSource>().pitch = pitchMod;
			}
		}
		
		
		}
	}

	// check if all prerequisite components are still together
	bool CheckPrerequisites ()
	{
		// True unless some prerequisite reports Disassembled; an empty list passes.
		bool doChanges = true;
		foreach (Disassemble prereq in prerequisites) {
			if (prereq.GetDisassembleState () == DisassembleState.Disassembled) {
				doChanges = false;
				break;
			}
		}
		return doChanges;
	}

	// starting of helicopter is complete
	bool CheckRotorRpm ()
	{
		// Entries without a Motor are skipped, so a list with no motors counts as started at once.
		bool isStarted = true;
		foreach (GameObject go in propellers) {
			if (go == null) {
				continue;
			}
			Motor motor = go.GetComponent<Motor> ();
			if (motor == null) {
				continue;
			}
			if (motor.GetVelocity () < 0.5f * motor.speed) {
				isStarted = false;
			}
		}
		return isStarted;
	}
	
	/// <summary>
	/// Hands rigidbody setup to the PrepRigidbody on this object.
	/// </summary>
	void CreateRigidbody () {
		PrepRigidbody pr = (PrepRigidbody)GetComponent(typeof(PrepRigidbody));
		pr.CreateRigidbody();
	}   

}
