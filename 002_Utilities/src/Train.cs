/*
 * Drives a toy train along forwardDirection from a throttle angle set by two mirrored throttle
 * controls or by arrow inputs. Each FixedUpdate checks that at least one drive wheel is assembled
 * and that no prerequisite is disassembled. Tilted more than 60 degrees from its up axis, the
 * train is not grounded and unlocks an achievement once. While grounded it updates a per-step
 * velocity with acceleration, proportional drag and a top-speed cap, moves in local space, and
 * spins each assembled wheel by distance over radius.
 */
using UnityEngine;

[AddComponentMenu("Objects/Train")]
public class Train : MonoBehaviour {
	[System.Serializable]
	public class CarWheel {
		public Disassemble wheel;
		public Vector3 rotateDirection;
		public float radius;
		public bool isDriveWheel;
	}

	public CarWheel[] wheels;
	public float topSpeed;
	public Vector3 forwardDirection;
	public Disassemble[] prerequisites;
	public Vector3 carUpAxis;
	public GameObject frontThrottleObj;
	public GameObject rearThrottleObj;

	/// <summary>
	/// Recomputed in FixedUpdate, but FixedUpdate returns at once while it is false, so once
	/// cleared it stays false.
	/// </summary>
	public bool canOn = true;
	public float accelerationMultiplier = 1;
	public float dragMultiplier = 0.01f;

	private float acceleration;
	private bool isGrounded;
	/// <summary>
	/// Displacement per physics step in local space; divided by fixedDeltaTime it gives units per
	/// second.
	/// </summary>
	private Vector3 relativeVelocity;
	private float frontThrottle;
	private float tempFrontThrottle;
	private bool turtleAchievement;

	public void OnForwardArrow(float deltatime) {
		if (deltatime>0) {
			HandleThrottle(deltatime);
		}
	}

	public void OnBackArrow(float deltatime) {
		if (deltatime>0) {
			HandleThrottle(-deltatime);
		}
	}

	public void OnFrontThrottleRotation(float angle) {
		if (!canOn) {
			return;
		}
		frontThrottle = angle;
	}

	public void OnRearThrottleRotation(float angle) {
		if (!canOn) {
			return;
		}
		// The rear control is mirrored (see HandleThrottle), so its angle is negated; the last one
		// moved wins.
		frontThrottle = -angle;
	}

	private void HandleThrottle(float deltathrottle) {
		// Arrows move the throttle by 5 per unit of deltatime within ±90, and a step that would
		// reach 90 is dropped whole. Both controls receive the mirrored angle.
		if (Mathf.Abs(frontThrottle+5*deltathrottle)<90) {
			frontThrottle += 5*deltathrottle;
			frontThrottleObj.SendMessage("OnLinkedRotation", frontThrottle, SendMessageOptions.DontRequireReceiver);
			rearThrottleObj.SendMessage("OnLinkedRotation", -frontThrottle, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnThrottleDragStop() {
	}

	void FixedUpdate() {
		if (!canOn) {
			return;
		}
		canOn = false;
		foreach (CarWheel wheel in wheels) {
			if (wheel.isDriveWheel && wheel.wheel.GetDisassembleState()==DisassembleState.Assembled) {
				canOn = true;
			}
		}
		foreach (Disassemble dis in prerequisites) {
			if (dis.GetDisassembleState()==DisassembleState.Disassembled) {
				canOn = false;
				break;
			}
		}
		// A dot product above 0.5 means the up axis is within 60 degrees of world up.
		if (Vector3.Dot(transform.TransformDirection(carUpAxis), Vector3.up)>0.5f) {
			isGrounded = true;
		}
		else {
			isGrounded = false;
			if (!turtleAchievement) {
				AchievementManager.Instance.UnlockAchievement("TURTLETRAIN");
				turtleAchievement = true;
			}
		}
		if (!canOn) {
			if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) {
				GetComponent<AudioSource>().Stop();
			}
			return;
		}
		if (forwardDirection!=Vector3.zero) {
			if (isGrounded) {
				acceleration = accelerationMultiplier*frontThrottle;
				// Drag removes dragMultiplier of the velocity each step; 0.01 removes 1%. A step
				// that would reach topSpeed is discarded, and the previous velocity is kept.
				Vector3 tempRelativeVelocity = relativeVelocity + acceleration*forwardDirection*Time.fixedDeltaTime - dragMultiplier*relativeVelocity;
				if (tempRelativeVelocity.magnitude/Time.fixedDeltaTime<topSpeed) {
					relativeVelocity = tempRelativeVelocity;
				}
				// Speeds of 0.01 per second or less snap to zero, so the train comes to rest.
				if (relativeVelocity.magnitude/Time.fixedDeltaTime <= 0.01f) 
				{
					relativeVelocity = Vector3.zero;
				}
				transform.Translate(relativeVelocity, Space.Self);
				foreach (CarWheel wheel in wheels) {
					if (wheel.wheel.GetDisassembleState()==DisassembleState.Assembled) {
						// Rotates by distance over radius in radians, converted to degrees and
						// signed by the direction of travel. For example, 0.1 per step with radius
						// 0.5 gives 0.2 rad, about 11.5 degrees.
						wheel.wheel.gameObject.transform.Rotate(wheel.rotateDirection, Mathf.Sign(Vector3.Dot(forwardDirection,relativeVelocity))*relativeVelocity.magnitude/wheel.radius*Mathf.Rad2Deg);
					}
				}
			}
			// The sound starts once the train moves and is stopped only when canOn becomes false.
			if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying && relativeVelocity.magnitude>0) {
				GetComponent<AudioSource>().Play();
			}
		}
	}
}
