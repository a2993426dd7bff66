/*
 * Flies a jet by moving its transform directly rather than through physics. Input handlers for the
 * arrows, pedals, joystick and throttle store per-step roll, pitch and yaw amounts in the temp
 * fields and pose cockpit parts and control surfaces through "OnLinkedRotation" messages.
 * FixedUpdate then spends those amounts. Before v2Point the jet rolls along forwardDirection; past
 * it, the jet rotates and climbs, scrolls the ground textures to show distance, and stays inside
 * flyBounds. SelfDisassemble breaks the jet apart if it touches down with the gear up, drops below
 * take-off speed in the air, or loses a prerequisite. Gear, ejection and missile handlers sit
 * beside this loop.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("Objects/FighterJet")]
public class FighterJet : MonoBehaviour {

	/// <summary>
	/// Scales tempSteer into the degrees of roll applied about the local forward axis in each
	/// flying FixedUpdate.
	/// </summary>
	public float steerMultiplier = 1;
	public float accelerationMultiplier = 1;
	public float decelerationMultiplier = 1;
	public float turnRadiusMultiplier = 1;
	public float turnSpeedMultiplier = 1;
	public float pitchMultiplier = 1;
	/// <summary>
	/// Fraction of relativeVelocity removed per physics step. It applies only within 0.1 of
	/// minHeight and is doubled while a Rigidbody is attached.
	/// </summary>
	public float dragMultiplier = 0.01f;
	/// <summary>
	/// Scales the vertical translation that FixedUpdate derives from acceleration and the jet's
	/// attitude.
	/// </summary>
	public float climbMultiplier = 0.5f;
	public float controlSurfaceAngle = 15;
	public float joystickRollAngle = 15;
	public float joystickPitchAngle = 15;
	public float throttleAngle = 45;
	/// <summary>
	/// A velocity update whose per-second speed would reach this value is discarded. The value also
	/// sets the top of the engine pitch range.
	/// </summary>
	public float topSpeed;
	/// <summary>
	/// OnThrottle sets this and never leaves it at zero. FixedUpdate only flies while it is
	/// nonzero, so nothing moves until the throttle has been touched once.
	/// </summary>
	private float steer;
	/// <summary>
	/// tempSteer, tempPitch and tempYaw collect degrees from the input handlers. The flying branch
	/// of FixedUpdate consumes them and resets them to zero.
	/// </summary>
	private float tempSteer;
	private float acceleration;
	private float tempPitch;
	private float tempYaw;
	/// <summary>
	/// Holds a displacement per physics step, not per second. Code divides its magnitude by
	/// Time.deltaTime to get a speed.
	/// </summary>
	private Vector3 relativeVelocity;
	/// <summary>
	/// The last deltatime each key handler received. Zero means that key is not held, and the
	/// opposite handler checks this before falling back to joystick or pedal input.
	/// </summary>
	private float forwardTime;
	private float backTime;
	private float leftTime;
	private float rightTime;
	private float leftPedalTime;
	private float rightPedalTime;
	/// <summary>
	/// Angles set by the joystick and the direct pedal calls. A key handler clears them whenever it
	/// takes over.
	/// </summary>
	private float directRoll;
	private float directPitch;
	private float directRudderLeft;
	private float directRudderRight;
	/// <summary>
	/// Local-space direction of travel. While it is zero, FixedUpdate performs no flight.
	/// </summary>
	public Vector3 forwardDirection;
	/// <summary>
	/// Time.time when the jet first passed v2Point. It stays zero during the ground roll.
	/// </summary>
	private float flyTime;
	/// <summary>
	/// Running distance used to scroll the ground textures.
	/// </summary>
	private float distanceTravelled;
	private Quaternion originalRotation;
	public Disassemble[] prerequisites;
	public GameObject[] grounds;
	/// <summary>
	/// Indexed in parallel with grounds, so it needs at least as many entries.
	/// </summary>
	public float[] groundTextureOffset;
	public Animator landingGearAnimator;
	public Animator noseGearAnimator;
	public AudioSource gearExtendSound;
	public AudioSource gearRetractSound;
	public AudioSource engineSound;
	public AudioSource afterburnerSound;
	public AudioSource takeoffSound;
	public AudioSource canopyJettisonSound;
	public AudioSource ejectionSound;
	public GameObject gearLever;
	public GameObject[] canopyJettison;
	public GameObject[] ejectionSeats;
	public Train.CarWheel[] wheels;
	public Collider flyBounds;
	public GameObject[] rudders;
	public GameObject[] joystickRolls;
	public GameObject[] joystickPitchs;
	public GameObject[] throttles;
	public GameObject[] leftPedals;
	public GameObject[] rightPedals;
	public GameObject[] leftAilerons;
	public GameObject[] rightAilerons;
	public GameObject[] leftFlaps;
	public GameObject[] rightFlaps;
	public GameObject[] leftRearElevators;
	public GameObject[] rightRearElevators;
	public GameObject[] spoilers;
	public GameObject[] leftSlats;
	public GameObject[] rightSlats;
	public GameObject[] nozzleFlaps;
	public GameObject[] engineFan;
	public GameObject[] afterburners;
	public GameObject[] engineExhausts;
	public ProjectileLauncher[] missiles;
	public GameObject[] cameraMovers;
	/// <summary>
	/// The ground roll ends once the position's component along forwardDirection is longer than
	/// this point's component.
	/// </summary>
	public Vector3 v2Point;
	/// <summary>
	/// A per-second speed, compared with relativeVelocity.magnitude divided by Time.deltaTime.
	/// </summary>
	public float takeOffVelocity;
	private float takeoffTime;
	private bool takeoffDone;
	/// <summary>
	/// Ground height. The jet is treated as airborne above minHeight + 0.1 and as on the ground at
	/// or below minHeight.
	/// </summary>
	public float minHeight;
	public float maxHeight;
	/// <summary>
	/// Set when a gear animation is triggered. It blocks further toggles until SetGearDown or
	/// SetGearUp runs.
	/// </summary>
	private bool gearPending;
	private Disassemble dis;
	private bool gearUpAchievement;
	bool gearDown = true;
	/// <summary>
	/// SelfDisassemble clears this, which stops every transform-driven movement for good.
	/// </summary>
	bool canOn = true;

	/// <summary>
	/// Caches the rotation the jet levels back to on the ground, and the Disassemble component that
	/// SelfDisassemble requires.
	/// </summary>
	protected void Start() {
		originalRotation = transform.rotation;
		dis = GetComponent<Disassemble>();
	}

	/// <summary>
	/// Splits the stick rotation into an angle in degrees and an axis, then projects the axis onto
	/// local forward and right. For example, 20 degrees about (0,0,1) gives directRoll 20 and
	/// directPitch 0.
	/// </summary>
	public void OnJoystickRotation(Quaternion rotation) {
		float angle;
		Vector3 axis;
		rotation.ToAngleAxis(out angle, out axis);
		float roll = Vector3.Dot(axis, Vector3.forward);
		float pitch = Vector3.Dot(axis, Vector3.right);
		directRoll = roll * angle;
		directPitch = pitch * angle;
	}

	/// <summary>
	/// Treats 0.25 as neutral. Throttle 0.75 gives acceleration = accelerationMultiplier * 0.5, and
	/// throttle 0 gives decelerationMultiplier * -0.25. With a Rigidbody attached or a prerequisite
	/// lost, acceleration is zeroed instead.
	/// </summary>
	public void OnThrottle(float throttle) {
		if(GetComponent<Rigidbody>()) {
			acceleration = 0;
			return;
		}
		if(!CheckPrerequisites()) {
			acceleration = 0;
			return;
		}
		if(throttle > 0.25f) {
			acceleration = accelerationMultiplier * (throttle - 0.25f);
		} else {
			acceleration = decelerationMultiplier * (throttle - 0.25f);
		}
		// Forcing a tiny nonzero value opens the steer gate in FixedUpdate even when there is no
		// roll input.
		steer = steerMultiplier * tempSteer;
		if(steer == 0) {
			steer = 0.00001f;
		}

		foreach(GameObject go in nozzleFlaps) {
			if(go) {
				go.SendMessage("OnLinkedRotation", throttle, SendMessageOptions.DontRequireReceiver);
			}
		}
		foreach(GameObject go in spoilers) {
			// The spoilers stay flat above 0.25 and open linearly to 60 degrees at throttle 0. For
			// example, throttle 0.125 gives 30 degrees.
			float angle = throttle > 0.25f ? 0 : 60 * (0.25f - throttle) / 0.25f;
			if(go) {
				go.SendMessage("OnLinkedRotation", angle, SendMessageOptions.DontRequireReceiver);
			}
		}
		foreach(GameObject go in throttles) {
			if(go) {
				go.SendMessage("OnLinkedRotation", throttle * throttleAngle, SendMessageOptions.DontRequireReceiver);
			}
		}
		// Afterburner band. Volume runs from 0.5 at 0.95 to 1 at full throttle (0.975 gives 0.75).
		// The same 0 to 1 fraction is sent as "OnLinkedMovement".
		if(throttle > 0.95f) {
			if(afterburnerSound) {
				if(!afterburnerSound.isPlaying) {
					afterburnerSound.Play();
				}
				afterburnerSound.volume = 0.5f + 0.5f * (throttle - 0.95f) / 0.05f;
			}
			foreach(GameObject go in afterburners) {
				if(!go.activeSelf) {
					go.SetActive(true);
				}
				go.SendMessage("OnLinkedMovement", (throttle - 0.95f) / 0.05f, SendMessageOptions.DontRequireReceiver);
			}
		} else {
			if(afterburnerSound && afterburnerSound.isPlaying) {
				afterburnerSound.Stop();
			}
			foreach(GameObject go in afterburners) {
				if(go.activeSelf) {
					go.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// A positive deltatime counts as a held key. Each call then subtracts 5 * deltatime degrees
	/// from tempSteer, but only if the result stays under 60 in magnitude, and poses the surfaces
	/// at full deflection.
	/// </summary>
	public void OnRightArrow(float deltatime) {
		if(GetComponent<Rigidbody>()) {
			return;
		}
		if(!CheckPrerequisites()) {
			return;
		}
		if(deltatime > 0 && Mathf.Abs(tempSteer - 5 * deltatime) < 60) {
			// Clearing the direct values lets the keyboard override the joystick and pedals until
			// they send new angles.
			directRoll = directRudderLeft = directRudderRight = 0;
			tempSteer -= 5 * deltatime;
			foreach(GameObject go in rudders) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in joystickRolls) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -joystickRollAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftAilerons) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightAilerons) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
		} else if(leftTime == 0) {
			// For example, directRoll 10 with a 0.02 s step gives tempSteer 1 degree.
			tempSteer = 5 * directRoll * Time.deltaTime;
			foreach(GameObject go in rudders) {
				// The joystick only drives the rudders while neither pedal is held.
				if(go && leftPedalTime == 0 && rightPedalTime == 0) {
					go.SendMessage("OnLinkedRotation", directRoll + directRudderLeft - directRudderRight, SendMessageOptions.DontRequireReceiver);
				}
			}
			if(directRoll == 0) {
				foreach(GameObject go in joystickRolls) {
					if(go) {
						go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			foreach(GameObject go in leftAilerons) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -directRoll, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightAilerons) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directRoll, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		// Stored so OnLeftArrow can tell whether this key is still held.
		rightTime = deltatime;
	}

	/// <summary>
	/// Mirror of OnRightArrow. It adds to tempSteer and deflects every surface the other way.
	/// </summary>
	public void OnLeftArrow(float deltatime) {
		if(GetComponent<Rigidbody>()) {
			return;
		}
		if(!CheckPrerequisites()) {
			return;
		}
		if(deltatime > 0 && Mathf.Abs(tempSteer + 5 * deltatime) < 60) {
			directRoll = directRudderLeft = directRudderRight = 0;
			tempSteer += 5 * deltatime;
			foreach(GameObject go in rudders) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in joystickRolls) {
				if(go) {
					go.SendMessage("OnLinkedRotation", joystickRollAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftAilerons) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightAilerons) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
		} else if(rightTime == 0) {
			tempSteer = 5 * directRoll * Time.deltaTime;
			foreach(GameObject go in rudders) {
				if(go && leftPedalTime == 0 && rightPedalTime == 0) {
					go.SendMessage("OnLinkedRotation", directRoll + directRudderLeft - directRudderRight, SendMessageOptions.DontRequireReceiver);
				}
			}
			if(directRoll == 0) {
				foreach(GameObject go in joystickRolls) {
					if(go) {
						go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			foreach(GameObject go in leftAilerons) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -directRoll, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightAilerons) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directRoll, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		leftTime = deltatime;
	}

	/// <summary>
	/// A held key raises tempPitch by 5 * deltatime, while the magnitude stays under 60, and pushes
	/// the stick and elevators to full deflection. The slats return to zero.
	/// </summary>
	public void OnForwardArrow(float deltatime) {
		if(GetComponent<Rigidbody>()) {
			return;
		}
		if(!CheckPrerequisites()) {
			return;
		}
		if(deltatime > 0 && Mathf.Abs(tempPitch + 5 * deltatime) < 60) {
			directPitch = 0;
			tempPitch += 5 * deltatime;
			foreach(GameObject go in joystickPitchs) {
				if(go) {
					go.SendMessage("OnLinkedRotation", joystickPitchAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftRearElevators) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightRearElevators) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftSlats) {
				if(go) {
					go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightSlats) {
				if(go) {
					go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}
		} else if(backTime == 0) {
			tempPitch = directPitch * Time.deltaTime;
			if(directPitch == 0) {
				foreach(GameObject go in joystickPitchs) {
					if(go) {
						go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			foreach(GameObject go in leftRearElevators) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directPitch, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightRearElevators) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directPitch, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		// Stored so OnBackArrow knows whether this key is held.
		forwardTime = deltatime;
	}

	/// <summary>
	/// Mirror of OnForwardArrow that lowers tempPitch. It also deflects the slats to
	/// -controlSurfaceAngle.
	/// </summary>
	public void OnBackArrow(float deltatime) {
		if(GetComponent<Rigidbody>()) {
			return;
		}
		if(!CheckPrerequisites()) {
			return;
		}
		if(deltatime > 0 && Mathf.Abs(tempPitch - 5 * deltatime) < 60) {
			directPitch = 0;
			tempPitch -= 5 * deltatime;
			foreach(GameObject go in joystickPitchs) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -joystickPitchAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftRearElevators) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightRearElevators) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftSlats) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightSlats) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
		} else if(forwardTime == 0) {
			tempPitch = directPitch * Time.deltaTime;
			if(directPitch == 0) {
				foreach(GameObject go in joystickPitchs) {
					if(go) {
						go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			foreach(GameObject go in leftRearElevators) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directPitch, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightRearElevators) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directPitch, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		backTime = deltatime;
	}

	/// <summary>
	/// A held right pedal adds its deltatime minus the left pedal's last deltatime to tempYaw, so
	/// equal holds cancel. For example, 0.02 against 0.02 adds nothing, and 0.02 alone adds 0.02
	/// degrees.
	/// </summary>
	public void OnRightPedal(float deltatime) {
		if(GetComponent<Rigidbody>()) {
			return;
		}
		if(!CheckPrerequisites()) {
			return;
		}
		if(deltatime > 0) {
			directRudderLeft = directRudderRight = 0;
			tempYaw += deltatime - leftPedalTime;
			foreach(GameObject go in rudders) {
				if(go) {
					go.SendMessage("OnLinkedRotation", -controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
		} else if(leftPedalTime == 0 && leftTime == 0 && rightTime == 0 && directRoll == 0) {
			foreach(GameObject go in rudders) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directRudderLeft - directRudderRight, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directRudderLeft, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directRudderRight, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		rightPedalTime = deltatime;
	}

	/// <summary>
	/// Mirror of OnRightPedal: the right pedal's last deltatime minus this one is added to tempYaw.
	/// </summary>
	public void OnLeftPedal(float deltatime) {
		if(GetComponent<Rigidbody>()) {
			return;
		}
		if(!CheckPrerequisites()) {
			return;
		}
		if(deltatime > 0) {
			directRudderLeft = directRudderRight = 0;
			tempYaw += rightPedalTime - deltatime;
			foreach(GameObject go in rudders) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", controlSurfaceAngle, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}
		} else if(rightPedalTime == 0 && leftTime == 0 && rightTime == 0 && directRoll == 0) {
			foreach(GameObject go in rudders) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directRudderLeft - directRudderRight, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in leftPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directRudderLeft, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in rightPedals) {
				if(go) {
					go.SendMessage("OnLinkedRotation", directRudderRight, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		leftPedalTime = deltatime;
	}

	/// <summary>
	/// Sets next step's yaw directly as -angle * Time.deltaTime, so angle 10 at 0.02 s gives -0.2
	/// degrees. This skips the Rigidbody and prerequisite checks.
	/// </summary>
	public void OnLeftPedalDirect(float angle) {
		tempYaw = -angle * Time.deltaTime;
		directRudderLeft = angle;
	}

	public void OnRightPedalDirect(float angle) {
		tempYaw = angle * Time.deltaTime;
		directRudderRight = angle;
	}

	/// <summary>
	/// The lever angle is ignored. Any lever movement toggles the gear like the button.
	/// </summary>
	public void OnGearLever(float angle) {
		if(GetComponent<Rigidbody>()) {
			return;
		}
		if(!CheckPrerequisites()) {
			return;
		}
		OnGearButton();
	}

	/// <summary>
	/// Toggles between retract and extend from the last confirmed gearDown state. Both animators
	/// must be assigned. The lever is posed at 90 degrees when retracting and at 0 when extending.
	/// </summary>
	public void OnGearButton() {
		if(GetComponent<Rigidbody>()) {
			return;
		}
		if(!CheckPrerequisites()) {
			return;
		}
		if(gearPending) {
			return;
		}
		if(gearDown) {
			landingGearAnimator.SetTrigger("RetractGear");
			noseGearAnimator.SetTrigger("RetractGear");
			gearPending = true;
			if(gearRetractSound) {
				gearRetractSound.Play();
			}
			if(gearLever) {
				gearLever.SendMessage("OnLinkedRotation", 90f, SendMessageOptions.DontRequireReceiver);
			}
		} else {
			landingGearAnimator.SetTrigger("ExtendGear");
			noseGearAnimator.SetTrigger("ExtendGear");
			gearPending = true;
			if(gearExtendSound) {
				gearExtendSound.Play();
			}
			if(gearLever) {
				gearLever.SendMessage("OnLinkedRotation", 0f, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Confirms that the gear is down and re-enables toggling. Until this or SetGearUp runs,
	/// presses are ignored.
	/// </summary>
	public void SetGearDown() {
		gearDown = true;
		gearPending = false;
	}

	public void SetGearUp() {
		gearDown = false;
		gearPending = false;
	}

	/// <summary>
	/// Captures each gear animator's state and normalized time before waiting for the end of the
	/// frame. It then rebinds both and replays from those positions, so a rebind does not snap the
	/// gear back to its default pose.
	/// </summary>
	public void AnimatorRebind() {
		StartCoroutine(DoRebind());
	}

	IEnumerator DoRebind() {
		AnimatorStateInfo animState = landingGearAnimator.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo animStateNose = noseGearAnimator.GetCurrentAnimatorStateInfo(0);
		yield return new WaitForEndOfFrame();
		landingGearAnimator.Rebind();
		noseGearAnimator.Rebind();
		landingGearAnimator.Play(animState.fullPathHash, 0, animState.normalizedTime);
		noseGearAnimator.Play(animStateNose.fullPathHash, 0, animStateNose.normalizedTime);
	}

	/// <summary>
	/// Acts only when the passed state is Disassembled. If any canopy piece is already
	/// disassembled, the seats fire at once. Otherwise they wait 0.5 s for the canopy to clear.
	/// </summary>
	public void OnEject(DisassembleState state) {
		bool canopyGone = false;
		if(state == DisassembleState.Disassembled) {
			foreach(GameObject go in canopyJettison) {
				if(go == null) {
					continue;
				}

				Disassemble disassemble = go.GetComponent<Disassemble>();
				if(disassemble.GetDisassembleState() == DisassembleState.Disassembled) {
					canopyGone = true;
				} else {
					if(disassemble) {
						disassemble.OnDisassemble();
						disassemble.OnDisassemble();
					}
					Rigidbody rigid = go.GetComponent<Rigidbody>();
					if(rigid) {
						// The canopy is lifted one local unit. It gets an instant velocity of 12
						// along the jet's up and 6 backward, applied slightly off its centre of
						// mass at random so it tumbles.
						go.transform.Translate(Vector3.up, Space.Self);
						rigid.AddForceAtPosition(12 * transform.up - 6 * transform.forward, rigid.worldCenterOfMass + 0.1f * Random.insideUnitSphere, ForceMode.VelocityChange);
						if(canopyJettisonSound) {
							canopyJettisonSound.Play();
						}
						foreach(ParticleSystem particle in go.GetComponentsInChildren<ParticleSystem>()) {
							particle.Play();
						}
					}
				}
			}
			if(canopyGone) {
				StartCoroutine(EjectSeat(0));
			} else {
				StartCoroutine(EjectSeat(0.5f));
			}
		}
	}

	/// <summary>
	/// Seats that are already disassembled are skipped, so repeat ejections launch nothing twice.
	/// Each remaining seat moves half a unit back and gets an instant 25 along the jet's up.
	/// </summary>
	IEnumerator EjectSeat(float delay) {
		if(delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		foreach(GameObject go in ejectionSeats) {
			Disassemble disassemble = go.GetComponent<Disassemble>();
			if(disassemble.GetDisassembleState() == DisassembleState.Disassembled) {
				continue;
			}
			if(disassemble) {
				disassemble.OnDisassemble();
				disassemble.OnDisassemble();
			}
			Rigidbody rigid = go.GetComponent<Rigidbody>();
			if(rigid) {
				go.transform.Translate(-0.5f * Vector3.forward, Space.Self);
				rigid.AddForceAtPosition(25 * transform.up, rigid.worldCenterOfMass, ForceMode.VelocityChange);
				if(ejectionSound) {
					ejectionSound.Play();
				}
				foreach(ParticleSystem particle in go.GetComponentsInChildren<ParticleSystem>()) {
					particle.Play();
				}
				AchievementManager.Instance.UnlockAchievement("GOOSE");
			}
		}
	}

	/// <summary>
	/// Fires one missile per press, from the first launcher that still has a projectileDummy.
	/// </summary>
	public void OnMissileButton() {
		foreach(ProjectileLauncher launcher in missiles) {
			if(launcher && launcher.projectileDummy) {
				launcher.OnBomb();
				break;
			}
		}
	}

	/// <summary>
	/// Flight runs only when forwardDirection is set and OnThrottle has made steer nonzero. Drag is
	/// zero once the jet is more than 0.1 above minHeight.
	/// </summary>
	void FixedUpdate() {
		if(forwardDirection != Vector3.zero && Mathf.Abs(steer) > 0) {
			float drag = transform.position.y > minHeight + 0.1f ? 0 : dragMultiplier;
			Rigidbody rigidbody = GetComponent<Rigidbody>();
			if(rigidbody) {
				drag = 2*dragMultiplier;
			}
			// Squared lengths compare positions along forwardDirection. With forwardDirection
			// (0,0,1) and v2Point.z 100, flight begins once |z| exceeds 100. After flyTime is set,
			// the jet stays in this branch.
			if(flyTime > 0 || Vector3.Scale(transform.position, forwardDirection).sqrMagnitude > Vector3.Scale(v2Point, forwardDirection).sqrMagnitude) {
	
				if(flyTime == 0) {
					flyTime = Time.time;
				}
				// Backward velocity is zeroed so the jet cannot roll in reverse.
				if(Vector3.Dot(relativeVelocity, forwardDirection) < 0) {
					relativeVelocity = Vector3.zero;
				}
				// Adds a quarter of the step length, ramped in over 4 s after flyTime. Two seconds
				// in, the factor is 0.5.
				distanceTravelled += relativeVelocity.magnitude / 4 * Mathf.Clamp( ( Time.time - flyTime ) / 4, 0, 1 );
				for(int i = 0; i < grounds.Length; i++) {
					GameObject ground = grounds[i];
					Material material = ground.GetComponent<Renderer>().materials[0];
					// Mathf.Repeat keeps the scroll offset in [0,1).
					material.mainTextureOffset = new Vector2(groundTextureOffset[i] + Mathf.Repeat(distanceTravelled, 1), 0);
					if(material.HasProperty("_DetailAlbedoMap")) {
						Vector2 detailOffset = material.GetTextureOffset("_DetailAlbedoMap");
						Vector2 detailScale = material.GetTextureScale("_DetailAlbedoMap");
						// Multiplying by the detail tiling keeps the detail map scrolling at the
						// same world rate as the main texture.
						detailOffset = new Vector2(Mathf.Repeat(distanceTravelled * detailScale.x, 1), 0);
						material.SetTextureOffset("_DetailAlbedoMap", detailOffset);
					}
				}
				if(!rigidbody && canOn) {
					// Controls apply once the jet is off the ground or fast enough to take off.
					if(transform.position.y > minHeight + 0.1f || relativeVelocity.magnitude / Time.deltaTime >= takeOffVelocity) {
						if(takeoffSound && !takeoffDone) {
							// The take-off sound plays once per climb above minHeight + 1. It is
							// re-armed when the jet sinks below that height.
							if(transform.position.y > minHeight + 1) {
								if(!takeoffSound.isPlaying) {
									takeoffSound.Play();
								}
								takeoffDone = true;
							}
						}
						if(takeoffDone) {
							if(transform.position.y < minHeight + 1) {
								takeoffDone = false;
							}
						}

						float currentSteer = steerMultiplier * tempSteer;
						if(currentSteer == 0) {
							currentSteer = 0.00001f;
						}

						float pitch = pitchMultiplier * tempPitch;
						float yaw = tempYaw;
						// Zeroing the accumulators makes each input count for one step only.
						tempPitch = tempYaw = tempSteer = 0; 

						// Roll, pitch and yaw are applied in that order about the local axes.
						transform.Rotate(Vector3.forward, currentSteer, Space.Self);
						transform.Rotate(Vector3.right, pitch, Space.Self);
						transform.Rotate(Vector3.up, yaw, Space.Self);
						// Climb equals acceleration * climbMultiplier times the nose-up component
						// plus the absolute wing tilt. Level flight gives 0, and 30 degrees nose
						// up gives 0.5. Half of forwardDirection is also added to the local
						// translation each step.
						transform.Translate(acceleration * climbMultiplier * (Vector3.Dot(transform.forward, Vector3.up) + Mathf.Abs(Vector3.Dot(transform.right, Vector3.up))) * Vector3.up + 0.5f * forwardDirection, Space.Self);
						// Negative acceleration also sinks the jet in world space, at six times
						// its size.
						Vector3 deceleration = (acceleration < 0 ? 6 * acceleration : 0) * Vector3.up;
						transform.Translate(deceleration, Space.World);
						// Positions outside flyBounds are pulled to the nearest point of the box.
						if(!flyBounds.bounds.Contains(transform.position)) {
							transform.position = flyBounds.bounds.ClosestPoint(transform.position);
						}
					}
					// On the ground the jet eases toward its start rotation at 25 degrees per
					// second. Attached, assembled wheels spin by forward distance divided by
					// radius, converted to degrees.
					if(transform.position.y <= minHeight) {
						transform.rotation = Quaternion.RotateTowards(transform.rotation, originalRotation, 25 * Time.deltaTime);
						foreach(Train.CarWheel wheel in wheels) {
							if(wheel.wheel && wheel.wheel.GetDisassembleState() == DisassembleState.Assembled && wheel.wheel.transform.IsChildOf(transform)) {
								wheel.wheel.gameObject.transform.Rotate(wheel.rotateDirection, Vector3.Dot(relativeVelocity, forwardDirection) / wheel.radius * Mathf.Rad2Deg);
							}
						}
						// Touching down with the gear up breaks the jet apart. The achievement is
						// unlocked only the first time.
						if(!gearDown) {
							SelfDisassemble();
							if(!gearUpAchievement) {
								gearUpAchievement = true;
								AchievementManager.Instance.UnlockAchievement("GEARUP");
							}
						}
					}
					// Losing take-off speed while above ground, or losing a prerequisite, breaks
					// the jet apart.
					if((transform.position.y > minHeight && (relativeVelocity.magnitude / Time.deltaTime < takeOffVelocity)) || !CheckPrerequisites()) {
						SelfDisassemble();
					}
				}
			} else {
				// Ground roll before v2Point. The fans spin and the exhausts show, the jet moves
				// by relativeVelocity, and the flaps extend over one second after takeoffTime
				// because Lerp clamps its factor.
				if(!rigidbody && canOn) {
					if(flyTime == 0) {
						tempPitch = tempYaw = tempSteer = 0;
						if(takeoffTime == 0) {
							takeoffTime = Time.time;
						}
						foreach(GameObject go in engineFan) {
							if(go) {
								go.SendMessage("OnLinkedTouch", true, SendMessageOptions.DontRequireReceiver);
							}
						}
						foreach(GameObject go in engineExhausts) {
							if(go) {
								go.SetActive(true);
							}
						}
						transform.Translate(relativeVelocity, Space.Self);
						foreach(GameObject go in leftFlaps) {
							if(go) {
								go.SendMessage("OnLinkedRotation", Mathf.Lerp(0, controlSurfaceAngle, Time.time - takeoffTime), SendMessageOptions.DontRequireReceiver);
							}
						}
						foreach(GameObject go in rightFlaps) {
							if(go) {
								go.SendMessage("OnLinkedRotation", Mathf.Lerp(0, controlSurfaceAngle, Time.time - takeoffTime), SendMessageOptions.DontRequireReceiver);
							}
						}
						foreach(Train.CarWheel wheel in wheels) {
							if(wheel.wheel && wheel.wheel.GetDisassembleState() == DisassembleState.Assembled && wheel.wheel.transform.IsChildOf(transform)) {
								wheel.wheel.gameObject.transform.Rotate(wheel.rotateDirection, Vector3.Dot(relativeVelocity, forwardDirection) / wheel.radius * Mathf.Rad2Deg);
							}
						}
						if(!gearDown) {
							SelfDisassemble();
							if(!gearUpAchievement) {
								gearUpAchievement = true;
								AchievementManager.Instance.UnlockAchievement("GEARUP");
							}
						}
					}
				}
			}
			// Each step adds acceleration * deltaTime along forwardDirection and removes the drag
			// fraction. For example, drag 0.01 takes 0.01 off a per-step velocity of 1. If the
			// result reaches topSpeed, the old velocity is kept.
			Vector3 velocity = relativeVelocity + acceleration * forwardDirection * Time.deltaTime - drag * relativeVelocity;
			if(velocity.magnitude / Time.deltaTime < topSpeed) {
				relativeVelocity = velocity;
			}
			// Speeds of 0.01 per second or less are snapped to zero.
			if(relativeVelocity.magnitude / Time.deltaTime <= 0.01f) {
				relativeVelocity = Vector3.zero;
			}
			if(engineSound) {
				if(!engineSound.isPlaying) {
					engineSound.Play();
				}
				// Engine pitch runs from 0.5 at rest to 2.5 at topSpeed. Volume reaches full at
				// pitch 0.6, which is 5% of topSpeed.
				float pitch = 0.5f + 2 * (relativeVelocity.magnitude / Time.deltaTime) / topSpeed;
				if(engineSound.pitch != pitch) {
					engineSound.pitch = pitch;
				}
				engineSound.volume = Mathf.Clamp((pitch - 0.5f) / 0.1f, 0, 1);
				// With a Rigidbody attached, the engine stops once it is back at rest pitch.
				if(rigidbody && engineSound.isPlaying && engineSound.pitch == 0.5f) {
					engineSound.Stop();
				}
			}
		} else {
			// While idle, inputs are discarded. A gear retracted in this state also breaks the jet
			// apart.
			tempPitch = tempYaw = tempSteer = 0;
			if(!gearDown) {
				SelfDisassemble();
				if(!gearUpAchievement) {
					gearUpAchievement = true;
					AchievementManager.Instance.UnlockAchievement("GEARUP");
				}
			}
		}
	}

	/// <summary>
	/// Any linked crash breaks the jet apart.
	/// </summary>
	public void OnLinkedCrash() {
		SelfDisassemble();
	}

	/// <summary>
	/// Returns false at the first disassembled prerequisite and returns true for an empty list. On
	/// every failing call it also notifies each camera mover, so repeated input while a
	/// prerequisite is gone resends the message.
	/// </summary>
	bool CheckPrerequisites() {
		bool result = true;
		foreach(Disassemble dis in prerequisites) {
			if(dis.GetDisassembleState() == DisassembleState.Disassembled) {
				result = false;
				foreach(GameObject go in cameraMovers) {
					go.SendMessage("OnLinkedDisassemble", DisassembleState.Disassembled);
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The state guard makes this run its effects only once. It stops movement and acceleration,
	/// turns off the fans, exhausts and afterburners, and tells the camera movers.
	/// </summary>
	void SelfDisassemble() {
		if(dis.GetDisassembleState() != DisassembleState.Disassembled) {
			canOn = false;
			acceleration = 0;
			dis.OnDisassemble();
			dis.OnDisassemble();
			foreach(GameObject go in engineFan) {
				if(go) {
					go.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach(GameObject go in engineExhausts) {
				if(go) {
					go.SetActive(false);
				}
			}
			if(afterburnerSound && afterburnerSound.isPlaying) {
				afterburnerSound.Stop();
			}
			foreach(GameObject go in afterburners) {
				if(go.activeSelf) {
					go.SetActive(false);
				}
			}
			foreach(GameObject go in cameraMovers) {
				go.SendMessage("OnLinkedDisassemble", DisassembleState.Disassembled);
			}
		}
	}
}
