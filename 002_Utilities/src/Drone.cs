/*
 * Flies a drone by moving its transform directly while it has no Rigidbody. Arrow handlers build
 * up bank (tempSteer), pitch (flyTime) and throttle (acceleration), and FixedUpdate turns these
 * into height changes, tilt and sideways drift, while propellers are told through OnLinkedTouch
 * whether they spin. Any listed prerequisite part reaching the Disassembled state triggers
 * OnLinkedCrash on every physics step. Once a Rigidbody is present, the handlers stop responding
 * and the engine sound is stopped and removed.
 */
using UnityEngine;

[AddComponentMenu("Objects/Drone")]
public class Drone : MonoBehaviour {
	public float topSpeed;
	public float accelerationMultiplier = 1.0f;
	public float turnRadiusMultiplier = 1.0f;
	public float turnSpeedMultiplier = 1.0f;
	public float dragMultiplier = 0.01f;
	public Vector3 forwardDirection;
	public float steerMultiplier;
	public float flyAngle = 45.0f;
	public Disassemble[] prerequisites;
	public Vector3 carUpAxis;
	public Vector3 steerAxis;
	public GameObject steering;
	public GameObject[] propellers;
	public float minHeight;
	public float maxHeight;
	
	/// <summary>
	/// Scaled copy of tempSteer taken when throttle is pressed; FixedUpdate does nothing until this
	/// is nonzero.
	/// </summary>
	private float steer;
	private float tempSteer;
	private float acceleration;
	private Vector3 relativeVelocity;
	private float forwardTime;
	private float backTime;
	private float flyTime;
	
	/// <summary>
	/// For positive deltatime, the loop body runs once and adds 5*deltatime to tempSteer, unless
	/// the result would reach flyAngle in magnitude. With flyAngle 45, tempSteer 44.9 and deltatime
	/// 0.02, the sum 45.0 is not below 45, so tempSteer stays put.
	/// </summary>
	public void OnRightArrow(float deltatime) {
		if (GetComponent<Rigidbody>() || !CheckPrerequisites()) return;
		
		while (deltatime > 0) {
			if (Mathf.Abs(tempSteer+5*deltatime) < flyAngle) {
				tempSteer = tempSteer + 5*deltatime;
				if (steering) steering.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
			}
			deltatime = 0;
		}
	}
	
	public void OnLeftArrow(float deltatime) {
		if (GetComponent<Rigidbody>() || !CheckPrerequisites()) return;
		if (!CheckPrerequisites()) return;
		
		while (deltatime > 0) {
			if (Mathf.Abs(tempSteer-5*deltatime) < flyAngle) {
				tempSteer = tempSteer - 5*deltatime;
				if (steering) steering.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
			}
			deltatime = 0;
		}
	}
	
	public void OnForwardArrow(float deltatime) {
		if (GetComponent<Rigidbody>() || !CheckPrerequisites()) { acceleration = 0; return; }
		
		// A tiny nonzero steer opens FixedUpdate's gate even when there is no bank input.
		if (deltatime > 0) {
			acceleration = accelerationMultiplier;
			steer = steerMultiplier * tempSteer;
			if (steer == 0) steer = 0.00001f;
			if (Mathf.Abs(flyTime+5*deltatime) < flyAngle) flyTime = flyTime + 5*deltatime;
		}
		else if (backTime == 0f)
			acceleration = 0;
		forwardTime = deltatime;
	}
	
	public void OnBackArrow(float deltatime) {
		if (GetComponent<Rigidbody>() || !CheckPrerequisites()) { acceleration = 0; return; }
		
		if (deltatime > 0) {
			acceleration = -accelerationMultiplier;
			steer = steerMultiplier * tempSteer;
			if (steer == 0) steer = 0.00001f;
			if (Mathf.Abs(flyTime-5*deltatime) < flyAngle) flyTime = flyTime - 5*deltatime;
		}
		else if (forwardTime == 0f)
			acceleration = 0;
		backTime = deltatime;
	}
	
	public void OnLinkedCrash() {
		// Only a drone without a Rigidbody reacts; its propellers are told to stop touching.
		if (GetComponent<Rigidbody>() == null) {
			foreach (GameObject g in propellers) g.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
			
			Disassemble d = GetComponent<Disassemble>();
			// Called twice, so the part advances two disassemble steps in one call.
			if (d) { d.OnDisassemble(); d.OnDisassemble(); }
		}
	}
	
	protected void OnCollisionEnter(Collision collision) {
		foreach (ContactPoint contact in collision.contacts) {
			// Scanning stops at the first contact on the drone's own collider, so later contacts
			// are ignored.
			if (contact.thisCollider.gameObject == gameObject) break;

			// Only the first child part with a finite collisionThreshold receives the collision.
			if (contact.thisCollider.transform.IsChildOf(transform) && contact.thisCollider.gameObject.GetComponent<Disassemble>() != null
				&& contact.thisCollider.gameObject.GetComponent<Disassemble>().collisionThreshold != Mathf.Infinity) {
				contact.thisCollider.gameObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
				break;
			}
		}
	}
	
	private void FixedUpdate() {
		// Pitch 0.5 is the value newPitch takes at zero velocity, so this removes an idle engine
		// sound once physics has taken over.
		if (GetComponent<Rigidbody>() && GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().pitch == 0.5f) {
			GetComponent<AudioSource>().Stop();
			Destroy(GetComponent<AudioSource>());
		}
		
		if (!CheckPrerequisites()) { OnLinkedCrash(); return; }
		
		if (forwardDirection != Vector3.zero && Mathf.Abs(steer) > 0.0f) {
			bool isFlying = transform.position.y > minHeight+0.1f;
			
			// Airborne means more than 0.1 above minHeight; drag is zero in the air and is doubled
			// below when a Rigidbody exists.
			float drag = isFlying ? 0.0f : dragMultiplier;
			if ((isFlying || Mathf.Abs(tempSteer) > 0.5f) && GetComponent<Rigidbody>() == null) {
				foreach (GameObject g in propellers) g.SendMessage("OnLinkedTouch", true, SendMessageOptions.DontRequireReceiver);
			}
			else {
				foreach (GameObject g in propellers) g.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
			}
			if (GetComponent<Rigidbody>() != null) {
				drag = 2.0f * dragMultiplier;
			}
			
			float heightChange = 0.2f, forceChange = 0.0f;
			// Without throttle the drone stops climbing and, when airborne, sinks 0.04 world units
			// per step.
			if (acceleration == 0) { heightChange = 0.0f; forceChange = -0.04f; }
			
			// Clamps the climb to the height band: with maxHeight 10 and y 9.9, heightChange
			// becomes 0.1.
			if (transform.position.y+heightChange < minHeight) heightChange = minHeight - transform.position.y;
			if (transform.position.y+heightChange > maxHeight) heightChange = maxHeight - transform.position.y;
			if (GetComponent<Rigidbody>() == null) {
				transform.Translate(0, heightChange, 0, Space.Self);
				
				if (isFlying) {
					transform.Translate(0,forceChange,0,Space.World);
					
					// Bank becomes roll. With steerMultiplier 1 and tempSteer 2, turn is -3
					// degrees, and the drift below moves the drone 0.3*deltaTime along world x.
					float turn = -1.5f * steerMultiplier * tempSteer;
					if (turn == 0) turn = 0.00001f;
					
					float drift = 1.5f * steerMultiplier * flyTime;
					transform.localEulerAngles = new Vector3(drift, transform.localEulerAngles.y, turn);
					
					if (Mathf.Abs(flyTime) > 5.0f) transform.Translate(0, 0, 0.1f*Mathf.Sin(Mathf.Deg2Rad * flyTime), Space.World);
					if (Mathf.Abs(turn) > 0.01f) transform.Translate(-0.1f*turn*Time.deltaTime,0,0,Space.World);
				}
			}

			Vector3 nextVelocity = relativeVelocity + acceleration * forwardDirection * Time.deltaTime - drag * relativeVelocity;
			// Velocity is per-step displacement, so dividing by deltaTime gives speed; a step that
			// would reach topSpeed is rejected outright.
			if (nextVelocity.magnitude / Time.deltaTime < topSpeed) {
				relativeVelocity = nextVelocity;
			}

			if (relativeVelocity.magnitude/Time.deltaTime <= 0.01f) relativeVelocity = Vector3.zero;
			
			if (GetComponent<AudioSource>()) {
				if (!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
				// Pitch rises from 0.5 at rest to 2.5 at topSpeed. With deltaTime 0.02, |v| 0.1
				// and topSpeed 10, the speed is 5 and the pitch is 1.5.
				float newPitch = 0.5f + 2.0f*(relativeVelocity.magnitude/Time.deltaTime)/topSpeed;
				if (GetComponent<AudioSource>().pitch != newPitch) GetComponent<AudioSource>().pitch = newPitch;
			}
		}
	}
	
	private bool CheckPrerequisites() {
		// An empty prerequisites array yields true.
		bool ok = true;
		foreach (Disassemble d in prerequisites) if (d.GetDisassembleState() == DisassembleState.Disassembled) { ok = false; break; }
		return ok;
	}
	
	private void CreateRigidbody() {
		// Assumes a PrepRigidbody component sits on the same object.
		PrepRigidbody prep = GetComponent<PrepRigidbody>();
		prep.CreateRigidbody();
	}
}
