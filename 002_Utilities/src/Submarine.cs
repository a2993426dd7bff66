/*
 * Runs a submarine from player input and from linked parts. The arrow-key and rotation callbacks
 * store steering, per-side throttle and dive values, and FixedUpdate turns those values into
 * rigidbody forces, propeller spin and engine audio. FixedUpdate also advances the torpedo-door
 * cycle that OnFireTorpedo starts: the door opens, the tube is sent OnBomb, and the door closes
 * again. Losing every propeller, or any prerequisite part, sets canOn to false and stops control.
 * OnLinkedDisassemble does the same and also turns the submarine into a sinking wreck.
 */
using UnityEngine;

[AddComponentMenu("Objects/Submarine")]
public class Submarine : MonoBehaviour {
	[System.Serializable]
	public class Propeller{
		public Disassemble propeller;
		public Vector3 rotateDirection;
	}

	public Propeller leftPropeller;
	public Propeller rightPropeller;
	public Disassemble rudder;
	/// <summary>
	/// This is a local-space thrust vector. While it is zero, FixedUpdate applies no force, spins
	/// no propeller and starts no engine audio.
	/// </summary>
	public Vector3 forwardDirection = Vector3.zero;
	public Disassemble[] prerequisites;
	/// <summary>
	/// FixedUpdate compares this axis, turned into world space, with world up. A dot product above
	/// 0.5 (within 60 degrees) sets isGrounded, and all forces require isGrounded.
	/// </summary>
	public Vector3 boatUpAxis = Vector3.zero;
	public GameObject steering;
	public GameObject leftThrottleObj;
	public GameObject rightThrottleObj;
	public GameObject[] divingPlanes;
	public GameObject[] torpedoTubes;
	public GameObject[] torpedoDoors;
	public AudioClip torpedoDoorSound;
	public WaterFog waterFog;
	public GameObject[] bubbles;
	public GameObject[] cameraMovers;
	public AudioClip metalGroanSound;
	public AudioClip sinkingSound;
	/// <summary>
	/// These are world y limits. Positive dive is zeroed once y is at or below maxDepth, and
	/// negative dive is zeroed once y is at or above minDepth.
	/// </summary>
	public float minDepth;
	public float maxDepth;

	private float steer;
	private float leftThrottle;
	private float rightThrottle;
	private float dive;
	private float ascentArrow;
	private float descentArrow;
	private int torpedoIdx;
	/// <summary>
	/// The angle runs from 0 to 1 and moves by Time.deltaTime per step, so opening takes one second
	/// and closing takes another.
	/// </summary>
	private float torpedoDoorAngle;
	private int torpedoDoorState; // 0 if closed, 1 if opening, -1 if closing
	private bool isGrounded;

	/// <summary>
	/// While this is false, FixedUpdate returns at once and the rotation callbacks ignore their
	/// angles.
	/// </summary>
	public bool canOn = true;
	public float diveRate = 500f;

	void Start() {
	}

	public void SetWaterFogCamera(WaterFog foggy) {
		waterFog = foggy;
	}

	public void OnRightArrow(float deltatime) {
		if(deltatime > 0) {
			// Steer moves 5 per unit of deltatime, but only if the result stays under 360 in
			// magnitude. For example, 358 plus 2.5 gives 360.5, so steer stays at 358.
			if(Mathf.Abs(steer + 5*deltatime) < 360) {
				steer += 5*deltatime;
				// DontRequireReceiver lets objects without an OnLinkedRotation handler ignore the
				// message silently.
				steering.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
				rudder.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
			}
		}
		// This is differential thrust for a right turn: the left throttle rises and the right
		// throttle falls.
		HandleThrottle(deltatime, -deltatime);
	}

	public void OnLeftArrow(float deltatime) {
		if(deltatime > 0) {
			if(Mathf.Abs(steer - 5*deltatime) < 360) { 
				steer -= 5*deltatime;
				steering.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
				rudder.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
			}
			HandleThrottle(-deltatime, deltatime);
		}
	}

	public void OnForwardArrow(float deltatime) {
		if(deltatime > 0) {
			HandleThrottle(deltatime, deltatime);
		}
	}

	public void OnBackArrow(float deltatime) {
		if(deltatime > 0) {
			HandleThrottle(-deltatime, -deltatime);
		}
	}

	public void OnAscentArrow(float deltatime) {
		// The raw value is stored so FixedUpdate can tell whether a diving key is held; a nonzero
		// value disables the diving-plane colliders.
		ascentArrow = deltatime;
		if(deltatime > 0) {
			// The bound is checked before the step, so dive can pass -diveRate by at most one step
			// of 10 times deltatime.
			if(dive > -diveRate) dive -= 10*deltatime;
			foreach(GameObject divingPlane in divingPlanes) {
				if(divingPlane) divingPlane.SendMessage("OnLinkedRotation", dive, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void OnDescentArrow(float deltatime) {
		descentArrow = deltatime;
		if(deltatime > 0) {
			if(dive < diveRate) dive += 10*deltatime;
			foreach(GameObject divingPlane in divingPlanes) {
				if(divingPlane) divingPlane.SendMessage("OnLinkedRotation", dive, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
		
	public void OnSteeringRotation(float angle) {
		if(!canOn) {
			return;
		}
		steer = angle;
		// The throttles mirror the wheel and are clamped to 120. An angle of 30 gives left -30 and
		// right 30, and an angle of 200 gives left -120 and right 120.
		leftThrottle = Mathf.Clamp(-angle, -120, 120);
		rightThrottle = Mathf.Clamp(angle, -120, 120);
	}
	
	public void OnDivingRotation(float angle) {
		if(!canOn) {
			return;
		}
		// With diveRate 500, an angle of 10 gives 330, and an angle of 20 gives 660, which is
		// clamped to 500.
		dive = Mathf.Clamp(33* angle, -diveRate, diveRate);
		foreach(GameObject o in divingPlanes) {
			if(o) o.SendMessage("OnLinkedRotation", dive , SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Each side moves by 5 per unit of delta only if the result stays strictly inside ±120;
	/// otherwise that side is unchanged. For example, 118 plus 2.5 would give 120.5, so the
	/// throttle stays at 118.
	/// </summary>
	private void HandleThrottle(float deltaleft, float deltaright) {
		if(Mathf.Abs(leftThrottle + 5*deltaleft) < 120) leftThrottle += 5*deltaleft;
		if(Mathf.Abs(rightThrottle + 5*deltaright) < 120) rightThrottle += 5*deltaright;
	}
	
	public void OnLeftThrottleRotation(float angle) {
		if(!canOn) {
			return;
		}
		leftThrottle = angle;
	}
	
	public void OnRightThrottleRotation(float angle) {
		if(!canOn) {
			return;
		}
		rightThrottle = angle;
	}
	
	public void OnFireTorpedo() {
		// The running door cycle keeps its tube index until the door has closed.
		if(torpedoDoorState != 0) return;
		// The index wraps after the last tube, so a search that ran off the end restarts at zero
		// on the next call.
		if(torpedoIdx == torpedoTubes.Length) torpedoIdx = 0;
		// The loop skips empty slots and disassembled tubes. If no usable tube remains from the
		// current index on, nothing fires.
		while(torpedoIdx < torpedoTubes.Length 
		      && (torpedoTubes[torpedoIdx] == null || torpedoTubes[torpedoIdx].GetComponent<Disassemble>().GetDisassembleState() == DisassembleState.Disassembled)) torpedoIdx++;
		if(torpedoIdx == torpedoTubes.Length) return;
		// If the chosen tube has no door, the cycle never starts, that tube is not fired, and the
		// index stays on it. The door collider stays off until FixedUpdate closes the door.
		if(torpedoDoors[torpedoIdx] && torpedoDoorState == 0) {
			torpedoDoorState = 1;
			torpedoDoors[torpedoIdx].GetComponent<Collider>().enabled = false;
			if(torpedoDoorSound) GetComponent<AudioSource>().PlayOneShot(torpedoDoorSound);
		}
	}

	public void OnLinkedDisassemble(DisassembleState distate) {
		if(distate == DisassembleState.Disassembled) {
			waterFog.ClearSubColliders();
			GetComponent<Buoyancy>().enabled = false;
			if(GetComponent<Rigidbody>() == null) {
				PrepRigidbody prep = GetComponent<PrepRigidbody>();
				if(prep != null) prep.CreateRigidbody();
			}
			foreach(GameObject bubble in bubbles) {
				bubble.SetActive(true);
			}
			// This is the class's own PlayOneShot helper. Its temporary child sources keep playing
			// after the main AudioSource is stopped at the end of this method.
			if(metalGroanSound) PlayOneShot(metalGroanSound);
			if(sinkingSound) PlayOneShot(sinkingSound);
			canOn = false;
			foreach(GameObject cameraMover in cameraMovers) {
				cameraMover.SendMessage("OnLinkedDisassemble", distate);
			}
			if(GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Stop();
		}
	}

	/// <summary>
	/// Destroying the rigidbody ends physics motion. FixedUpdate calls this whenever canOn becomes
	/// false.
	/// </summary>
	public void Stop() {
		canOn = false;
		if(GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Stop();
		if(GetComponent<Rigidbody>()) Destroy(GetComponent<Rigidbody>());
	}
	
	void FixedUpdate() {   
		if(!canOn) return;
		// Control stays on while at least one assigned propeller is assembled.
		canOn = (leftPropeller != null && leftPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled 
		         || (rightPropeller != null && rightPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled));
		foreach(Disassemble prereq in prerequisites) {
			if(prereq.GetDisassembleState() == DisassembleState.Disassembled) {
				canOn = false;
				break;
			}
		}
		if(Vector3.Dot(transform.TransformDirection(boatUpAxis), Vector3.up) > 0.5f) {
			isGrounded = true;
		} else {
			isGrounded = false;
		}

		if(!canOn) {
			Stop();
			return;
		}
		// Any nonzero throttle disables the propeller colliders, and FixedUpdate never turns them
		// back on.
		if(rightThrottle != 0 || leftThrottle != 0) {
			if(leftPropeller != null) foreach(Collider c in leftPropeller.propeller.gameObject.GetComponentsInChildren<Collider>()) c.enabled = false;
			if(rightPropeller != null) foreach(Collider c in rightPropeller.propeller.gameObject.GetComponentsInChildren<Collider>()) c.enabled = false;
		} 
		if(descentArrow != 0 || ascentArrow != 0) { 
			foreach(GameObject o in divingPlanes) { 
				o.GetComponent<Collider>().enabled = false;
			}
		} else {
			foreach(GameObject o in divingPlanes) {
				o.GetComponent<Collider>().enabled = true;
			}
		}
		if(torpedoDoorState != 0) {
			// The current angle is sent before it advances, so the door shows the value from the
			// previous step.
			if(torpedoDoors[torpedoIdx]) torpedoDoors[torpedoIdx].SendMessage("OnLinkedRotation", torpedoDoorAngle, SendMessageOptions.DontRequireReceiver);
			torpedoDoorAngle += torpedoDoorState * Time.deltaTime;
			torpedoDoorAngle = Mathf.Clamp(torpedoDoorAngle, 0, 1f);
			// The exact comparison works because Mathf.Clamp returns the bound itself.
			if(torpedoDoorState == 1 && torpedoDoorAngle == 1f) {
				if(torpedoTubes[torpedoIdx]) torpedoTubes[torpedoIdx].SendMessage("OnBomb", SendMessageOptions.DontRequireReceiver);
				torpedoDoorState = -1;
				if(torpedoDoorSound) GetComponent<AudioSource>().PlayOneShot(torpedoDoorSound);
			}
			if(torpedoDoorState == -1 && torpedoDoorAngle == 0f) {
				torpedoDoorState = 0;
				if(torpedoDoors[torpedoIdx]) torpedoDoors[torpedoIdx].GetComponent<Collider>().enabled = true;
				// The index advances only after the door closes, so the next shot starts searching
				// at the following tube.
				torpedoIdx++;
			}
		}
		if(forwardDirection != Vector3.zero) {
			if(Mathf.Abs(leftThrottle) > 0 || Mathf.Abs(rightThrottle) > 0 || Mathf.Abs(dive) > 0) {
				Rigidbody rigidbody = GetComponent<Rigidbody>();
				if(rigidbody == null) {
					PrepRigidbody prep = GetComponent<PrepRigidbody>();		
					// Without an existing or preparable rigidbody, the rest of the step, including
					// engine audio, is skipped.
					if(prep == null) return;
					rigidbody = prep.CreateRigidbody();
				}
				if(!rigidbody.isKinematic) {
					if(isGrounded) {
						// Thrust applied at the centre of mass moves the hull without turning it.
						if(Mathf.Abs(leftThrottle) > 0) rigidbody.AddForceAtPosition(transform.TransformDirection(leftThrottle * forwardDirection) * Time.deltaTime, rigidbody.worldCenterOfMass);
						if(Mathf.Abs(rightThrottle) > 0) rigidbody.AddForceAtPosition(transform.TransformDirection(rightThrottle * forwardDirection) * Time.deltaTime, rigidbody.worldCenterOfMass);
						if(Mathf.Abs(leftThrottle) > 0 || Mathf.Abs(rightThrottle) > 0) {
							// The rudder force is applied at the rudder, so turning the rudder
							// produces torque. With throttles 80 and 40, the force is 15 times
							// forwardDirection in the rudder's frame.
							rigidbody.AddForceAtPosition(rudder.transform.TransformDirection((Mathf.Abs(leftThrottle) + Mathf.Abs(rightThrottle))/8  * forwardDirection) * Time.deltaTime, rudder.transform.position);
							Debug.DrawLine(rudder.transform.position, rudder.transform.position + rudder.transform.TransformDirection(forwardDirection.normalized), Color.green);
						}
						if(Mathf.Abs(dive) > 0) {
							if(dive > 0) {
								if(transform.position.y <= maxDepth) dive = 0;
							}
							if(dive < 0) {
								if(transform.position.y >= minDepth) dive = 0;
							}
							if(dive > 0) { 
								// Dive 100 gives a force of -500 times boatUpAxis times deltaTime.
								rigidbody.AddForceAtPosition(-5 * dive * boatUpAxis * Time.deltaTime, rigidbody.worldCenterOfMass);
							}
						}
					}
					if(Mathf.Abs(leftThrottle) > 0 || Mathf.Abs(rightThrottle) > 0) {
						// The propeller turns 0.1 degree per throttle unit each physics step, so a
						// throttle of 120 spins it 12 degrees.
						if(leftPropeller != null && leftPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled) leftPropeller.propeller.gameObject.transform.Rotate(leftPropeller.rotateDirection, 0.1f * leftThrottle);
						if(rightPropeller != null && rightPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled) rightPropeller.propeller.gameObject.transform.Rotate(rightPropeller.rotateDirection, 0.1f * rightThrottle);
					}
				}
				// The engine loop starts on the first step with any nonzero throttle or dive.
				if(GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
			}
		}
	}
	
	/// <summary>
	/// Each call creates a 3D child source with linear rolloff at the submarine's position and
	/// destroys it after the clip's length.
	/// </summary>
	void PlayOneShot(AudioClip clip) {
		GameObject o = new GameObject("Submarine sound");
		AudioSource s = o.AddComponent<AudioSource>();
		o.transform.SetParent(transform, false);
		s.playOnAwake = false;
		s.clip = clip;
		s.rolloffMode = AudioRolloffMode.Linear;
		s.spatialBlend = 1;
		s.Play();
		Destroy(o, clip.length);
	}
}
