/*
 * Models a part that can be taken off a larger object: by dragging it along a limited slide or
 * turn, by a hard collision, by a bomb blast, or automatically once its prerequisites allow. Its
 * state runs Assembled, then InProgress, then Disassembled through OnDisassemble. A drag is
 * StartDrag, then DoDrag for each pointer move, then StopDrag; these share a temporary progress
 * transform, the grab point, and running totals of distance moved and angle rotated. Listeners
 * hear every change through SendMessage, and GameManager is told when an uncounted part comes off.
 * Disassembled parts get a rigidbody from PrepRigidbody and lose it again after sleeping long
 * enough.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Disassemble : MonoBehaviour {
	public DisassembleState disassembleState;
	public bool canDisassemble = true;
	public bool autoDisassemble;
	public Vector3 constrainDirection;
	public bool constrainMandatory;
	public float constrainDistance;
	public float constrainMinDistance;
	public bool freeRotation;
	public Vector3 rotationDirection;
	public bool rotationMandatory;
	public float rotationAngle;
	public float rotationMinAngle;
	public bool disassembleOnExceedConstraint = true;
	public bool disassembleOnExceedMinConstraint;
	public bool renableCollisionsOnDisassemble = true;
	public AudioClip disassembleSound;
	public AudioClip finishSound;
	/// <summary>
	/// Every non-null entry must already be disassembled before CanDisassemble allows this part;
	/// null entries are skipped.
	/// </summary>
	public GameObject[] prerequisites = new GameObject[0];
	/// <summary>
	/// Each non-null listener gets OnLinkedDisassemble, OnAchievementTracker, OnLinkedMovement,
	/// OnLinkedRotation, OnLinkedRotationFree, OnDragStart and OnDragStop by SendMessage, and need
	/// not handle them.
	/// </summary>
	public GameObject[] listeners = new GameObject[0];
	/// <summary>
	/// Set from the bomb's usedBomb. Together with lastBomb, it makes OnExplode ignore every later
	/// blast.
	/// </summary>
	public bool isExploded = false;
	public bool isOptional = false;
	public bool doNotCount = false;
	public bool selfDestruct;

	public bool canExplode = true;
	public bool breakJoints = true;
	/// <summary>
	/// Relative collision speed above which a hit takes the part off at once. Infinity turns this
	/// off, and child parts left at infinity are never forwarded their collisions.
	/// </summary>
	public float collisionThreshold = Mathf.Infinity;
	/// <summary>
	/// Seconds a disassembled, sleeping rigidbody must go untouched before FixedUpdate removes it.
	/// </summary>
	public float rigidbodyDieTime = 10f;

	/// <summary>
	/// distanceMoved is the slide banked over finished drags. contDistance is what the current drag
	/// adds, and StopDrag banks it.
	/// </summary>
	float distanceMoved;
	float contDistance;
	Quaternion originalLocalRotation;
	/// <summary>
	/// contAngle and distanceRotated work the same way for rotation as contDistance and
	/// distanceMoved do for the slide.
	/// </summary>
	float contAngle;
	float distanceRotated;
	/// <summary>
	/// Latched when the last hinged step was clamped at a limit. While it is set, the pointer must
	/// come back near projectedDelta before rotation resumes.
	/// </summary>
	bool hitRotationLimit;
	/// <summary>
	/// projected is the drag point in progress space after plane projection. projectedDelta is the
	/// reference that the current hinged step is measured from.
	/// </summary>
	Vector3 projected, projectedDelta;
	/// <summary>
	/// Stands at the part's start pose while a drag runs, and IsDragging reports whether it exists.
	/// StopDrag destroys it.
	/// </summary>
	Transform progressTransform;
	Vector3 progressTouchPosition;
	Vector3 springPosWorldPosition;
	Bomb lastBomb;
	float lastRigidbodyDieTime;
	/// <summary>
	/// Vector3.zero is a sentinel for "not captured yet". For originalProjected, Vector3.one means
	/// "recapture but keep distanceRotated".
	/// </summary>
	Vector3 originalPosition = Vector3.zero;
	Vector3 originalProjected = Vector3.zero;	
	Quaternion initialOrientation = Quaternion.identity;
	float disassembledTime;

	public Disassemble redirectDrag;

	Vector3 initialPosition;
	public float assembleOffset;
	public GameObject dummyCollider;

	public bool outOfBoundsDestroy = true;
	private bool toolCanDisassemble = true;
	bool rigidPaused;
	Vector3 rigidVelocity;
	Vector3 rigidAngularVelocity;
	public DisassembleTool toolRequired;
	/// <summary>
	/// Either dummyCollider or a stripped clone. It keeps the parent's collision shape while this
	/// part's own colliders are off during a mandatory drag.
	/// </summary>
	GameObject colliderPlaceholder;
	/// <summary>
	/// Both counts are raised only by SetAssembleCounted and SetDisassembleCounted, and each is
	/// expected to reach one at most.
	/// </summary>
	int assembleCounted;
	int disassembleCounted;
	/// <summary>
	/// Counts overlapping drags. StopDrag finishes a drag only when this count returns to zero.
	/// </summary>
	int dragReferenceCount;

	protected void Start () {
		// The Dot in DoDrag gives a true distance only along a unit axis, so the axis must be
		// normalized first. The rest pose is recorded here for DoDrag and OnAssemble.
		constrainDirection = constrainDirection.normalized;
		initialOrientation = transform.localRotation;
		initialPosition = transform.localPosition;
		lastRigidbodyDieTime = Time.time;
	}

	/// <summary>
	/// When any coordinate is NaN, it removes the rigidbody and snaps back to the last good
	/// position; otherwise it records the position. lastPos starts at zero, so a NaN before any
	/// good frame lands at the origin.
	/// </summary>
	private void GlitchBusters(){
		if (float.IsNaN(transform.position.x) || float.IsNaN(transform.position.y) || float.IsNaN(transform.position.z)) {
			Debug.LogError (name + " glitched out, restoring");
			Rigidbody rigid = GetComponent<Rigidbody> ();
			if (rigid) {
				Destroy (rigid);
			}
			transform.position = lastPos;
		} else {
			lastPos = transform.position;
		}
	}
	Vector3 lastPos = Vector3.zero;
	/// <summary>
	/// Runs only while some camera renders the object, so a part that is not being rendered is
	/// never checked.
	/// </summary>
	void OnWillRenderObject(){
		GlitchBusters ();
	}
	protected void FixedUpdate () {
		if (disassembleState != DisassembleState.Disassembled && autoDisassemble) {
			// Passing DisassembleTool.None skips toolRequired. Clearing the flag first makes this
			// fire only once.
			if (CanDisassemble (DisassembleTool.None)) {
				print ("auto disassemble " + this);
				autoDisassemble = false;
				// Two calls are needed: the first moves Assembled to InProgress, the second
				// moves InProgress to Disassembled.
				OnDisassemble ();
				OnDisassemble ();
			}
		}

		if (outOfBoundsDestroy) {
			// Below y = -50 the object is destroyed, and OnDestroy then reports it as out of
			// bounds.
			if (transform.position.y < -50) {
				print ("out of bounds destroy " + this);
				Destroy (gameObject);
			}
		}

		if (disassembleState == DisassembleState.Disassembled) {
			Rigidbody rigid = GetComponent<Rigidbody>();
			// The rigidbody is removed only when the part is asleep, dynamic, not being dragged,
			// and untouched for rigidbodyDieTime. The PrepRigidbody freeze flags are cleared
			// first, so a rebuilt body starts unconstrained.
			if (rigid && rigid.IsSleeping() && !rigid.isKinematic && !progressTransform && Time.time - lastRigidbodyDieTime > rigidbodyDieTime) {
				PrepRigidbody p = GetComponent<PrepRigidbody>();
				if (p) {
					p.freezePosition [0] = p.freezePosition [1] = p.freezePosition [2] = false;
					p.freezeRotation [0] = p.freezeRotation [1] = p.freezeRotation [2] = false;
					Destroy (rigid);
				}
				// selfDestruct removes the whole object whether or not a PrepRigidbody exists.
				if (selfDestruct) {
					Destroy (gameObject);
				}
			}
		}
	}

	protected void OnCollisionEnter (Collision collision) {
		Disassemble disassemble = null;
		bool found = false;
		// found turns true at the first contact on this object's own collider. Before that,
		// contacts on child colliders with a finite threshold are forwarded to that child's own
		// handler.
		foreach (ContactPoint contact in collision.contacts) {
			if (contact.thisCollider.gameObject == gameObject) {
				found = true;
			}
			if (!found && contact.thisCollider.transform.IsChildOf(transform) && contact.thisCollider.gameObject.GetComponent<Disassemble>() != null && contact.thisCollider.gameObject.GetComponent<Disassemble>().collisionThreshold != Mathf.Infinity) {
				contact.thisCollider.gameObject.SendMessage ("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
			}
		
			// When the other collider has no part of its own, the nearest part above it is looked
			// up. If that part is disassembled but has no body, it is woken and given a falling
			// rigidbody, so resting loose parts react when hit.
			if (contact.otherCollider.gameObject.GetComponent<Disassemble>() == null) {
				disassemble = contact.otherCollider.gameObject.GetComponentInParent<Disassemble>();
				if (disassemble) {
					if (disassemble.GetDisassembled() && disassemble.gameObject.GetComponent<Rigidbody>() == null) {
						disassemble.WakeUp();
						if (disassemble.gameObject.GetComponent<PrepRigidbody>()) {
							Rigidbody rigid = disassemble.gameObject.GetComponent<PrepRigidbody>().CreateRigidbody();
							rigid.isKinematic = false;
							rigid.useGravity = true;
						}
					}
				}
			}
		}

		// Only contacts on this object's own collider go on to the force check below.
		if (!found) {
			return;
		}

		// Example: with a threshold of 5, a hit at 7 m/s runs both steps at once. disassembleSound
		// is muted so the first step is silent, but finishSound still plays.
		float force = collision.relativeVelocity.magnitude;
		if (force > collisionThreshold && disassembleState != DisassembleState.Disassembled) {
			AudioClip saveDisassembleSound = disassembleSound;
			disassembleSound = null;

			OnDisassemble ();
			OnDisassemble ();

			disassembleSound = saveDisassembleSound;
		} else if (disassembleState == DisassembleState.Disassembled) {
			lastRigidbodyDieTime = Time.time;
			PrepRigidbody p = GetComponent<PrepRigidbody>();
			if (p && !GetComponent<Rigidbody> ()) {
				p.CreateRigidbody();
			}
			if (!rigidPaused) {
				GetComponent<Rigidbody> ().isKinematic = false;
				GetComponent<Rigidbody> ().useGravity = true;
			}
		}
	}

	/// <summary>
	/// Leaving contact has the same effect as a soft hit: the loose part is rebuilt if needed, made
	/// dynamic, and its timer reset.
	/// </summary>
	protected void OnCollisionExit () {
		if (disassembleState == DisassembleState.Disassembled) {
			lastRigidbodyDieTime = Time.time;
			PrepRigidbody p = GetComponent<PrepRigidbody>();
			if (p && !GetComponent<Rigidbody> ()) {
				p.CreateRigidbody();
			}
			if (!rigidPaused) {
				GetComponent<Rigidbody> ().isKinematic = false;
				GetComponent<Rigidbody> ().useGravity = true;
			}
		}
	}

	protected void OnDestroy () {
		// A part not yet counted reports itself to GameManager as it is destroyed. It logs an
		// error if it was also never assemble-counted and is neither optional nor doNotCount.
		if (disassembleCounted == 0) {
			if (assembleCounted == 0 && !isOptional && !doNotCount) {
				Debug.LogError (gameObject + " counted as disassembled");
			}
			GameManager.GetInstance ().OnDisassemble (this);

			if (outOfBoundsDestroy) {
				if (transform.position.y < -50) {
					GameManager.GetInstance ().OnOutOfBounds (this);
				}
			}
		}
	}

	List<GameObject> explodingObjects = new List<GameObject>();
	/// <summary>
	/// Records the hit targets of the colliders in the blast, resolved by
	/// Bomb.FindHitTargetTransform. OnExplode uses this list to let a parent handle the blast
	/// instead.
	/// </summary>
	public void OnPreExplode (Collider[] explodingObjects) {
		this.explodingObjects.Clear ();
		foreach (Collider explodeCollider in explodingObjects) {
			if (explodeCollider) {
				Transform hitTarget = Bomb.FindHitTargetTransform (explodeCollider.transform);
				if (hitTarget) {
					this.explodingObjects.Add (hitTarget.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Steps in order: get a body, loosen child bodies and colliders, detach from a physical
	/// parent, break joints, detach and explode physics children, then push the part away. The
	/// state jumps straight to Disassembled, without running OnDisassemble or its sounds.
	/// </summary>
	public void OnExplode (Bomb bomb) {
		if (lastBomb && isExploded) {
			return;
		}
		if (!canExplode) {
			return;
		}
		if (bomb == null) {
			return;
		}
		// When the parent is an explodable part caught in the same blast, this part leaves the
		// work to it, because the parent's recursion below reaches this child.
		if (transform.parent && transform.parent.GetComponent<Disassemble>() && transform.parent.GetComponent<Disassemble>().canExplode && explodingObjects.Contains (transform.parent.gameObject)) {
			explodingObjects.Clear ();
			return;
		}
		explodingObjects.Clear ();
		HitPoints hitPointsStruct = GetComponent<HitPoints> ();
		// Remaining hit points absorb the blast completely.
		if (hitPointsStruct && hitPointsStruct.hitPoints > 0) {
			return;
		}
		lastBomb = bomb;
		isExploded = bomb.usedBomb;
		Rigidbody rigid = GetComponent<Rigidbody>();
		PrepRigidbody prigid = GetComponent<PrepRigidbody>();
		if (prigid && !rigid) {
			rigid = prigid.CreateRigidbody ();
		}
		foreach (Rigidbody childRigid in GetComponentsInChildren<Rigidbody>()) {
			childRigid.isKinematic = false;
			childRigid.useGravity = true;
			childRigid.constraints = RigidbodyConstraints.None;
		}
		foreach (Collider childCollider in GetComponentsInChildren<Collider>()) {
			childCollider.enabled = true;
		}
		Transform parentTransform = transform.parent;
		if (parentTransform) {
			// Layer 2 is Unity's built-in Ignore Raycast layer.
			if (parentTransform.GetComponent<Rigidbody> () || parentTransform.GetComponent<PrepRigidbody> () || parentTransform.gameObject.layer == 2) {
				UnParent ();
			}
		}

		if (breakJoints) {
			if (parentTransform) {
				foreach (Joint joint in parentTransform.GetComponents<Joint>()) {
					// Parent joints bound to this body are cleared and destroyed. The parent is
					// sent OnJointBreak with the joint's breakForce.
					if (joint.connectedBody == rigid) {
						joint.connectedBody = null;
						parentTransform.gameObject.SendMessage ("OnJointBreak", joint.breakForce, SendMessageOptions.DontRequireReceiver);
						Destroy (joint);
					}
				}
			}
			Joint[] joints = GetComponents<Joint> ();
			foreach (Joint joint in joints) {
				Destroy (joint);
			}
		}

		// Children are gathered first, because reparenting while enumerating a transform changes
		// the list being enumerated.
		List<Transform> children = new List<Transform> ();
		foreach (Transform child in transform) {
			if (child.GetComponent<Rigidbody> () || child.GetComponent<PrepRigidbody> ()) {
				children.Add (child);
			}
		}
		foreach (Transform child in children) {
			// A jointed child stays parented unless breakJoints is set, but it is still exploded.
			if (!child.GetComponent<Joint> () || breakJoints) {
				child.parent = null;
			}
			Disassemble innerDis = child.GetComponent<Disassemble> ();
			Breakable breakable = child.GetComponent<Breakable> ();
			if (innerDis) {
				innerDis.OnExplode (bomb);
			}
			if (breakable) {
				breakable.OnExplode (bomb);
			}
		}
		rigid.ResetCenterOfMass ();
		if (disassembleCounted == 0) {
			GameManager.GetInstance ().OnDisassemble (this);
		}
		rigid.interpolation = RigidbodyInterpolation.Extrapolate;
		// Example: with power 10 and mass 2, the force is random between 10 and 20, so heavier
		// parts get proportionally more force.
		float forceAmount = Random.Range (0.5f * bomb.power * rigid.mass, bomb.power * rigid.mass);
		rigid.AddExplosionForce (forceAmount, bomb.transform.TransformPoint (bomb.explosionPos), bomb.radius, bomb.under);
		rigid.constraints = RigidbodyConstraints.None;

		disassembleState = DisassembleState.Disassembled;

		disassembledTime = Time.realtimeSinceStartup;
		foreach (GameObject listener in listeners) {
			if(listener) {
				listener.SendMessage ("OnAchievementTracker", this, SendMessageOptions.DontRequireReceiver);
				listener.SendMessage ("OnLinkedDisassemble", disassembleState, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public float GetDisassembledTime() {
		return disassembledTime;
	}

	public DisassembleState GetDisassembleState() {
		return disassembleState;
	}

	public bool GetDisassembled () {
		return disassembleState == DisassembleState.Disassembled;
	}

	public bool CanDisassemble () {
		return CanDisassemble (toolRequired);
	}

	bool CanDisassemble (DisassembleTool toolType) {
		// True only when the part is not yet disassembled, canDisassemble is set, and every
		// non-null prerequisite is disassembled. The first failing prerequisite ends the loop.
		bool can = !GetDisassembled () && canDisassemble;
		if (!can) {
			return can;
		}

		foreach (GameObject pre in prerequisites) {
			if (pre == null) {
				continue;
			}
			if (!pre.GetComponent<Disassemble> ().GetDisassembled ()) {
				can = false;
				break;
			}
		}

		return can;
	}

	public void SetToolCanDisassemble (bool canDisassemble) {
		toolCanDisassemble = canDisassemble;
	}

	public bool HasConstraints () {
		// True while the part is not off and has either a positive slide or a nonzero angle. Such
		// parts get no rigidbody on the first step, so DoDrag can place them directly.
		return (constrainDistance > 0 || Mathf.Abs (rotationAngle) > 0) && !GetDisassembled ();
	}

	public void OnAssemble (Transform assembleParent) {
		// Only slide-constrained loose parts can be put back. The rigidbody is dropped, the part
		// is reparented, and the rest orientation is restored.
		if (disassembleState == DisassembleState.Disassembled && constrainDistance > 0) {
			print ("assemble " + gameObject);
			Destroy (GetComponent<Rigidbody> ());
			transform.parent = assembleParent;

			// Taken before the rotation is reset: this is the world vector from the part to the
			// last drag point.
			progressTouchPosition = springPosWorldPosition - transform.position;
			transform.localRotation = initialOrientation;
			if (!progressTransform) {
				progressTransform = new GameObject("Progress Transform").transform;
			}
			progressTransform.parent = transform.parent;
			progressTransform.localRotation = initialOrientation;
			progressTransform.localScale = transform.localScale;
			// The progress transform sits at the rest position and distanceMoved is zero, so the
			// next DoDrag measures from fully seated.
			progressTransform.localPosition = initialPosition;
			distanceMoved = 0;
			
			// The grab offset moves into progress space and is shifted by assembleOffset along the
			// axis. The state becomes InProgress, so the player must push the part home.
			progressTouchPosition = progressTransform.InverseTransformVector (progressTouchPosition) + assembleOffset * constrainDirection;

			disassembleState = DisassembleState.InProgress;
			foreach (GameObject listener in listeners) {
				if(listener) {
					listener.SendMessage ("OnLinkedDisassemble", disassembleState, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	/// <summary>
	/// This is a two-step state machine. Assembled moves to InProgress, which loosens the part
	/// but may keep it constrained. InProgress moves to Disassembled, which frees the part fully
	/// and counts it.
	/// </summary>
	public void OnDisassemble () {
		Rigidbody rigid = GetComponent<Rigidbody> ();
		if (disassembleState == DisassembleState.Assembled) {
			// The sound needs an AudioSource on the part but plays from a separate temporary
			// object.
			if (GetComponent<AudioSource> () && disassembleSound) {
				PlayOneShot (disassembleSound);
			}
			// Unconstrained parts get a body now. Constrained parts stay without one, so DoDrag
			// can set their pose directly.
			if (!rigid) {
				if (!HasConstraints ()) {
					PrepRigidbody prigid = GetComponent<PrepRigidbody>();
					if (prigid) {
						rigid = prigid.CreateRigidbody();
					}
				}
			} else {
				rigid.isKinematic = false;
				rigid.useGravity = true;
			}

			if (transform.parent && breakJoints) {
				Joint[] joints = transform.parent.GetComponents<Joint> ();
				// Only fully unconstrained parts leave their parent on the first step. Constrained
				// ones stay, because their limits are measured in parent space.
				if (constrainDistance == 0 && rotationAngle == 0) {
					UnParent ();
				}
				foreach (Joint joint in joints) {
					if (joint.connectedBody == rigid) {
						Destroy (joint);
					}
				}
			}

			if (rigid && constrainDistance > 0 && rotationAngle == 0) {
				// A slide-only part has its rotation frozen, so physics cannot twist it off its
				// axis.
				rigid.freezeRotation = true;
			}
			disassembleState = DisassembleState.InProgress;
			foreach (GameObject listener in listeners) {
				if(listener) {
					listener.SendMessage ("OnAchievementTracker", this, SendMessageOptions.DontRequireReceiver);
					listener.SendMessage ("OnLinkedDisassemble", disassembleState, SendMessageOptions.DontRequireReceiver);
				}
			}
		} else if (disassembleState == DisassembleState.InProgress) {
			// The final step detaches the part, makes its body fully free, restores its colliders,
			// zeroes its HitPoints and loosens its descendants through SetGravity.
			if (GetComponent<AudioSource> () && finishSound) {
				PlayOneShot (finishSound);
			}
			DisablePlaceholderCollider ();
			if (transform.parent) {
				UnParent ();
			}
			if (!rigid) {
				PrepRigidbody prigid = GetComponent<PrepRigidbody>();
				if (prigid) {
					rigid = prigid.CreateRigidbody();
				}
			}
			if (rigid) {
				rigid.constraints = RigidbodyConstraints.None;
			}
			RenableCollisions();
			HitPoints hitPointsStruct = GetComponent<HitPoints> ();
			if (hitPointsStruct) {
				hitPointsStruct.hitPoints = 0;
			}

			disassembleState = DisassembleState.Disassembled;
			disassembledTime = Time.realtimeSinceStartup;
			SetGravity ();
			if (GetComponent<AudioSource> ()) {
				GetComponent<AudioSource> ().Pause ();
			}
			foreach (GameObject listener in listeners) {
				if(listener) {
					listener.SendMessage ("OnAchievementTracker", this, SendMessageOptions.DontRequireReceiver);
					listener.SendMessage ("OnLinkedDisassemble", disassembleState, SendMessageOptions.DontRequireReceiver);
				}
			}
			// This method does not change disassembleCounted; it rises only through
			// SetDisassembleCounted.
			if (disassembleCounted == 0) {
				GameManager.GetInstance ().OnDisassemble (this);
			}
		}
	}
	
	/// <summary>
	/// Needs a selected TouchAnim. It allows a drag when the part can still come off or is already
	/// loose.
	/// </summary>
	public bool CanDrag () {
		TouchAnim touchAnim = GetComponent<TouchAnim>();

		if (touchAnim && touchAnim.GetSelected()) {
			if (CanDisassemble () || GetDisassembled ()) {
				return true;
			} else {
				if (!CanDisassemble ()) {
					Reconstrain reconstrain = GetComponent<Reconstrain> ();
					// A blocked part whose current Reconstrain condition is WhenFacing cannot be
					// dragged at all.
					if (reconstrain != null && reconstrain.GetCurrentConstraint() != null && reconstrain.GetCurrentConstraint().constrainCondition == ConstraintCondition.WhenFacing) {
						return false;
					}
				}
				// A blocked part that never detaches on reaching its limit may still be wiggled
				// within its slide or angle.
				if (!disassembleOnExceedConstraint) {
					if ((rotationAngle != 0 || constrainDistance != 0)) {
						return true;
					}
				}
			}
		}

		return false;
	}

	public bool StartDrag (Vector3 springPos) {
		if (!CanDrag ()) {
			print ("Can't drag " + this);
			return false;
		}

		if (!progressTransform) {
			progressTransform = new GameObject("Progress Transform").transform;
		}
		// The progress transform takes the part's current place but the rest orientation. The grab
		// point is stored in its local space, so DoDrag can compare later drag points against it.
		progressTransform.parent = transform.parent;
		progressTransform.localPosition = transform.localPosition;
		progressTransform.localRotation = initialOrientation;
		progressTransform.localScale = transform.localScale;

		// Example: grab at 0.1 along the axis and drag to 0.3, and DoDrag gets a contDistance of
		// 0.2.
		progressTouchPosition = progressTransform.InverseTransformPoint (springPos);
		springPosWorldPosition = springPos;

		// The looping drag sound plays only until the part is off. StopDrag or the final step
		// pauses it.
		if (GetComponent<AudioSource> () && disassembleState != DisassembleState.Disassembled) {
			GetComponent<AudioSource> ().Play ();
		}

		PrepRigidbody prigid = gameObject.GetComponent<PrepRigidbody>();
		if (prigid && !GetComponent<Rigidbody>() && !HasConstraints ()) {
			prigid.CreateRigidbody();
			GetComponent<Rigidbody> ().isKinematic = false;
			GetComponent<Rigidbody> ().useGravity = true;
		}

		// A mandatory part whose ancestors carry a rigidbody has its solid colliders turned off,
		// so it can slide through the parent. A placeholder keeps the parent's collision shape
		// meanwhile.
		if (constrainMandatory || rotationMandatory) {
			if (transform.parent) {
				Rigidbody parentRigid = transform.parent.GetComponentInParent<Rigidbody> ();
				if (parentRigid) {
					if (dummyCollider) {
						if (!colliderPlaceholder) {
							colliderPlaceholder = dummyCollider;
						}
						colliderPlaceholder.SetActive (true);
					} else {
						colliderPlaceholder = Instantiate (gameObject, transform.parent);
						if (colliderPlaceholder.GetComponentInChildren<Camera> ()) {
							Destroy (colliderPlaceholder.GetComponentInChildren<Camera> ().gameObject);
						}
						// The clone keeps only Collider, MeshFilter and Transform components.
						// Disassemble copies are marked doNotCount before removal, so their
						// OnDestroy does not log a missing assemble count.
						foreach (Component component in colliderPlaceholder.GetComponentsInChildren<Component>()) {
							if (!(component is Collider) && !(component is MeshFilter) && !(component is Transform)) {
								if (component is Disassemble) {
									((Disassemble)component).doNotCount = true;
								}
								Destroy (component);
							}
						}
					}
					Collider[] colliders = GetComponentsInChildren<Collider> ();
					foreach (Collider collider in colliders) {
						if (collider.gameObject == colliderPlaceholder) {
							continue;
						}
						if (!collider.isTrigger) {
							collider.enabled = false;
						}
					}
				}
			}
		}

		// The first drag on a seated part moves it to InProgress.
		if (disassembleState == DisassembleState.Assembled) {
			OnDisassemble ();
		}
		
		foreach (GameObject listener in listeners) {
			if(listener) {
				listener.SendMessage ("OnDragStart", null, SendMessageOptions.DontRequireReceiver);
			}
		}

		dragReferenceCount ++;
		return true;
	}
	
	public void DoDrag (Vector3 springPos) {
		// Runs only before the part is off. Loose parts are left to physics, apart from the
		// slowed-time nudge at the end.
		if (disassembleState == DisassembleState.Assembled || disassembleState == DisassembleState.InProgress) {
			if (constrainDistance > 0) {
				float minEndDistance = constrainMinDistance;
				float endDistance = constrainDistance;

				// The first call after a reset only captures the reference and sets distanceMoved
				// to zero; the part does not move on that call.
				if (originalPosition == Vector3.zero) {
					originalPosition = progressTouchPosition;
					distanceMoved = 0;
				}
				else {
					if (progressTransform.parent) {
						Debug.DrawLine (progressTransform.position, progressTransform.position + progressTransform.parent.TransformDirection (initialOrientation * constrainDirection), Color.magenta);
					}
					// The drag offset from the grab point is projected on the axis, clamped within
					// the limits, and the part is placed that far from the progress transform.
					// Example: with limits 0 and 1, distanceMoved 0.4 and a drag of 0.8, the total
					// clamps to 1 and contDistance becomes 0.6.
					contDistance = Vector3.Dot (progressTransform.InverseTransformPoint (springPos) - progressTouchPosition, constrainDirection);
					float futureDistance = contDistance;
					float totalDistance = distanceMoved + contDistance;
					totalDistance = Mathf.Clamp (totalDistance, Mathf.Min (minEndDistance, endDistance), Mathf.Max (minEndDistance, endDistance));
					if (Mathf.Abs (totalDistance) > 0) {
						print ("moved: " + totalDistance);
					}
					contDistance = totalDistance - distanceMoved;
					transform.localPosition = contDistance * (initialOrientation * constrainDirection) + progressTransform.localPosition;
					Debug.DrawLine (transform.TransformPoint (originalPosition), progressTransform.position, Color.red);
					Debug.DrawLine (progressTransform.position, transform.position, Color.green);
					Debug.DrawLine (progressTransform.TransformPoint (progressTouchPosition), springPos, Color.yellow);
						
					foreach (GameObject listener in listeners) {
						if(listener) {
							listener.SendMessage ("OnLinkedMovement", totalDistance, SendMessageOptions.DontRequireReceiver);
						}
					}
					// Both limit checks can fire in the same call, each advancing the state one
					// step.
					if (totalDistance <= constrainMinDistance  && disassembleOnExceedMinConstraint) {
						OnDisassemble ();
					} 
					if (totalDistance >= constrainDistance && disassembleOnExceedConstraint) {
						OnDisassemble ();
					} 
					// Pulling back past zero returns the part to Assembled, restores its colliders
					// and drops the placeholder. Any outward move from Assembled makes it
					// InProgress.
					if (totalDistance == 0 && futureDistance < 0 && disassembleState == DisassembleState.InProgress) {
						if (GetComponent<AudioSource> () && disassembleSound) {
							PlayOneShot (disassembleSound);
						}
						disassembleState = DisassembleState.Assembled;
						RenableCollisions();
						DisablePlaceholderCollider();
						foreach (GameObject listener in listeners) {
							if(listener) {
								listener.SendMessage ("OnLinkedDisassemble", disassembleState, SendMessageOptions.DontRequireReceiver);
							}
						}
					} else if (totalDistance > 0 && disassembleState == DisassembleState.Assembled) {
						disassembleState = DisassembleState.InProgress;
						foreach (GameObject listener in listeners) {
							if(listener) {
								listener.SendMessage ("OnLinkedDisassemble", disassembleState, SendMessageOptions.DontRequireReceiver);
							}
						}
					}
				}
			}
			if (Mathf.Abs (rotationAngle) > 0) {
				// The drag point in progress space is flattened onto the plane normal to
				// rotationDirection, unless rotation is free.
				projected = progressTransform.InverseTransformPoint (springPos);
				if (!freeRotation) {
					projected = ProjectOntoPlane (projected, rotationDirection);
				}
				// A zero sentinel recaptures the reference and zeroes the angle. Vector3.one, set
				// by StopDrag and the rotation setters, recaptures but keeps distanceRotated.
				if (originalProjected == Vector3.zero || originalProjected == Vector3.one) {
					originalProjected = projected;
					projectedDelta = projected;
					originalLocalRotation = transform.localRotation;
					if (originalProjected == Vector3.zero) {
						distanceRotated = 0;
					}
				} else {
					Debug.DrawLine (progressTransform.position, progressTransform.position + progressTransform.TransformDirection (rotationDirection), Color.magenta);
					Debug.DrawLine (progressTransform.position, progressTransform.position + progressTransform.TransformDirection (ProjectOntoPlane (projected, rotationDirection)).normalized, new Color (1f, 0.8f, 0.4f));
					Debug.DrawLine (progressTransform.position, progressTransform.position + progressTransform.TransformDirection (ProjectOntoPlane (projectedDelta, rotationDirection)).normalized, Color.blue);
					Debug.DrawLine (progressTransform.position, progressTransform.TransformPoint (originalProjected), Color.green);
					Debug.DrawLine (progressTransform.position, springPos, Color.cyan);
					Quaternion newRotation = initialOrientation;
					// Free mode turns the starting rotation by the full swing from the original
					// grab direction. The angle is clamped around its own axis and replaces
					// distanceRotated on every call.
					if (freeRotation) {
						float newAngle;
						Vector3 newAxis;
						Quaternion contRotation = originalLocalRotation * Quaternion.FromToRotation (originalProjected, projected);
						contRotation.ToAngleAxis (out newAngle, out newAxis);
						newAngle = Mathf.Clamp (newAngle, rotationMinAngle, rotationAngle);
						contRotation = Quaternion.AngleAxis (newAngle, newAxis);
						newRotation = contRotation;
						distanceRotated = newAngle;

						foreach (GameObject listener in listeners) {
							if(listener) {
								listener.SendMessage ("OnLinkedRotationFree", newRotation, SendMessageOptions.DontRequireReceiver);
							}
						}
					} else {
						Vector3 newAxis;
						// Hinged mode measures the step from projectedDelta. Flipping the sign
						// when the axis opposes rotationDirection keeps angles positive about that
						// direction.
						Quaternion contRotation = Quaternion.FromToRotation (projectedDelta, projected);

						contRotation.ToAngleAxis (out contAngle, out newAxis);
						// A dot product of 0.95 is about 18 degrees: after hitting a limit, the
						// pointer must return that close before turning resumes.
						if (hitRotationLimit && Vector3.Dot (projectedDelta.normalized, projected.normalized) < 0.95f) {
							newRotation = transform.localRotation;
							contAngle = 0;
						} else {
							if (Vector3.Dot (rotationDirection, newAxis) < 0) {
								newAxis *= -1;
								contAngle *= -1;
							}
							float totalAngle = distanceRotated + contAngle;
							// Steps over 90 degrees are banked and the reference is rebased, since
							// a single FromToRotation cannot express more than 180 degrees.
							if (Mathf.Abs (contAngle) > 90) {
								projectedDelta = projected;
								distanceRotated += contAngle;
								contAngle = 0;
							}
							totalAngle = Mathf.Clamp (totalAngle, rotationMinAngle, rotationAngle);
							contAngle = totalAngle - distanceRotated;
							// Example: with a limit of 90, banked 80 and a step of 30, the total
							// clamps to 90 and the step becomes 10. The reference turns 10
							// degrees, and the pose is built from it and latched.
							if (totalAngle <= rotationMinAngle || totalAngle >= rotationAngle) {
								projectedDelta = Quaternion.AngleAxis (contAngle, newAxis) * projectedDelta;
								newRotation = originalLocalRotation * Quaternion.FromToRotation (originalProjected, projectedDelta);

								contAngle = 0;
								distanceRotated = totalAngle;
								hitRotationLimit = true;
							} else {
								hitRotationLimit = false;
								newRotation = originalLocalRotation * Quaternion.FromToRotation (originalProjected, projected);
							}

							
							foreach (GameObject listener in listeners) {
								if(listener) {
									listener.SendMessage ("OnLinkedRotation", totalAngle, SendMessageOptions.DontRequireReceiver);
								}
							}
						}
					}
					// In hinged mode distanceRotated changes only at a limit or a rebase; in free
					// mode it changes on every call.
					if (disassembleOnExceedConstraint && distanceRotated >= rotationAngle ) {
						OnDisassemble ();
					}
					if (disassembleOnExceedMinConstraint && distanceRotated <= rotationMinAngle) {
						OnDisassemble ();
					}
					transform.localRotation = newRotation;
				}
			}
		}

		if (Time.timeScale < 1 && !HasConstraints ()) {
			// Under slowed time, a free part is moved directly by the drag point's displacement,
			// capped at 100 units per unscaled second. At 0.02 s per call, that is 2 units.
			transform.position = transform.position - springPosWorldPosition + Vector3.MoveTowards (springPosWorldPosition, springPos, 100 * Time.unscaledDeltaTime);
		}
		springPosWorldPosition = springPos;

	}
	
	public void StopDrag () {
		// The Vector3.one sentinel makes the next drag recapture its rotation reference while
		// keeping the banked angle.
		originalProjected = Vector3.one;
		// The deltas of this drag are banked into the totals and cleared before the reference
		// count is checked, so every drag adds its progress once.
		distanceRotated += contAngle;
		distanceMoved += contDistance;
		contAngle = contDistance = 0;
		dragReferenceCount --;
		if (dragReferenceCount != 0) {
			return;
		}
		if (GetComponent<AudioSource> ()) {
			GetComponent<AudioSource> ().Pause ();
		}

		// A mandatory axis must have reached its limit, while a non-mandatory axis never blocks. A
		// part with neither flag therefore advances one step on every release.
		if (disassembleOnExceedConstraint) {
			if ((constrainMandatory && distanceMoved >= constrainDistance) || !constrainMandatory) {
				if ((rotationMandatory && distanceRotated >= rotationAngle) || !rotationMandatory) {
					OnDisassemble ();
				}
			}
		}

		// The minimum checks use the same rule and can fire in the same release as the maximum
		// checks.
		if (disassembleOnExceedMinConstraint) {
			if ((constrainMandatory && distanceMoved <= constrainMinDistance) || !constrainMandatory) {
				if ((rotationMandatory && distanceRotated <= rotationMinAngle) || !rotationMandatory) {
					OnDisassemble ();
				}
			}
		}

		// A part left partway out gets its colliders back. The placeholder goes only when
		// re-enabling is on.
		if (disassembleState == DisassembleState.InProgress) {
			RenableCollisions();
			if (renableCollisionsOnDisassemble) {
				DisablePlaceholderCollider();
			}
		}

		// After this, IsDragging is false, and GetSpringPosOffsetWorld and
		// GetProgressTouchPositionWorld need a new drag.
		if (progressTransform) {
			Destroy (progressTransform.gameObject);
			progressTransform = null;
		}

		// Restarts the die timer, so a just-released part is not stripped of its body at once.
		WakeUp ();
		if (GetComponent<Rigidbody> ()) {
			GetComponent<Rigidbody> ().WakeUp ();
		}
		foreach (GameObject listener in listeners) {
			if(listener) {
				listener.SendMessage ("OnDragStop", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Zeroes both sentinels so the next DoDrag recaptures fresh references, and adopts the current
	/// rotation as the rest pose. distanceMoved is left unchanged.
	/// </summary>
	public void ResetProgressTransform() {
		originalProjected = Vector3.zero;
		originalPosition = Vector3.zero;
		initialOrientation = transform.localRotation;
		distanceRotated = 0;
		if (progressTransform) {
			progressTransform.position = transform.position;
			progressTransform.localRotation = transform.localRotation;
		}
	}
	public void SetInitialOrientation(Quaternion initial) {
		initialOrientation = initial;
	}
	
	public void SetInitialPosition(Vector3 initial) {
		initialPosition = initial;
	}
	
	public void ReparentProgressTransform (Transform newParent) {
		if (progressTransform) {
			progressTransform.parent = newParent;
		}
	}
	
	public bool IsDragging () {
		return progressTransform != null;
	}
	
	public Vector3 GetSpringPosPositionWorld () {
		return springPosWorldPosition;
	}
	
	public Vector3 GetSpringPosOffsetWorld () {
		// The world gap between the last drag point and the grab point carried by the progress
		// transform. It needs an active drag.
		return springPosWorldPosition - progressTransform.TransformPoint (progressTouchPosition);
	}
	
	public Vector3 GetProgressTouchPositionWorld () {
		return progressTransform.TransformPoint (progressTouchPosition);
	}

	public int GetDragReferenceCount () {
		return dragReferenceCount;
	}

	public void SetProgressTransformPosition (Vector3 pos) {
		if (progressTransform) {
			progressTransform.position = pos;
		}
	}

	public void SetConvex () {
		foreach (MeshCollider meshCollider in GetComponentsInChildren<MeshCollider> ()) {
			meshCollider.convex = true;
		}
	}
	
	public float GetDistanceMoved () {
		return distanceMoved;
	}

	public float GetDistanceRotated () {
		return distanceRotated;
	}

	public bool GetHitLimit () {
		// True when banked plus current progress sits exactly on a nonzero bound. The slide is
		// checked whenever an axis is set; rotation is checked only when it is not.
		if (constrainDirection != Vector3.zero) {
			return (constrainDistance != 0 && distanceMoved + contDistance == constrainDistance) || 
				(constrainMinDistance != 0 && distanceMoved + contDistance == constrainMinDistance);
		} else if (rotationDirection != Vector3.zero) {
			return (rotationAngle != 0 && distanceRotated + contAngle == rotationAngle) || 
				(rotationMinAngle != 0 && distanceRotated + contAngle == rotationMinAngle);
		}
		return false;
	}

	public void SetDistanceMoved (float dist) {
		distanceMoved = dist;
		// A nonzero originalPosition makes DoDrag skip its capture step, which would otherwise
		// zero distanceMoved.
		originalPosition = transform.position;
	}
	
	public void AddDistanceMoved (float deltadist) {
		distanceMoved += deltadist;
		originalPosition = transform.position;
	}

	public void SetDistanceRotated (float angle) {
		distanceRotated = angle;
		originalProjected = Vector3.one;
	}

	public void AddDistanceRotated (float deltaangle) {
		distanceRotated += deltaangle;
		originalProjected = Vector3.one;
	}

	public void SetAutoDisassemble (bool auto) {
		autoDisassemble = auto;
	}

	public bool GetRigidPaused () {
		return rigidPaused;
	}
	
	public bool GetAssembleCounted () {
		return assembleCounted > 0;
	}
	
	/// <summary>
	/// A part is expected to be counted once. A second count logs an error but still increments.
	/// </summary>
	public void SetAssembleCounted () {
		assembleCounted ++;
		if (assembleCounted > 1) {
			Debug.LogError ("Part " + gameObject + " assemble counted " + assembleCounted);
		}
	}

	public bool GetDisassembleCounted () {
		return disassembleCounted > 0;
	}

	public void SetDisassembleCounted () {
		disassembleCounted ++;
		if (disassembleCounted > 1) {
			Debug.LogError ("Part " + gameObject + " disassemble counted " + disassembleCounted);
		}
	}

	public void SetRenableCollisionsOnDisassemble (bool reenable) {
		renableCollisionsOnDisassemble = reenable;
	}

	public void SetCanDisassemble (bool can) {
		canDisassemble = can;
	}

	public void WakeUp () {
		lastRigidbodyDieTime = Time.time;
	}


	/// <summary>
	/// Enables every collider in the hierarchy except those of nested parts that opted out. It does
	/// nothing when this part opts out.
	/// </summary>
	void RenableCollisions () {
		if(renableCollisionsOnDisassemble) {
			Collider[] colliders = GetComponentsInChildren<Collider> ();
			foreach (Collider collider in colliders) {
				Disassemble innerDis = collider.gameObject.GetComponent<Disassemble>();
				if (!innerDis || innerDis.renableCollisionsOnDisassemble) {
					collider.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// A dummyCollider is only hidden so it can be reused; a clone is destroyed and the reference
	/// cleared.
	/// </summary>
	void DisablePlaceholderCollider () {
		if (colliderPlaceholder) {
			if (colliderPlaceholder == dummyCollider) {
				colliderPlaceholder.SetActive (false);
			} else {
				Destroy (colliderPlaceholder);
				colliderPlaceholder = null;
			}
		}
	}

	void PauseParent () {
		print ("pause parent: " + transform.parent);
		if (transform.parent) {
			Rigidbody parentRigid = transform.parent.GetComponent<Rigidbody>();
			// Walks up from the parent to the first ancestor with a rigidbody; the loop has an
			// empty body.
			for (Transform parent = transform.parent; !parentRigid && parent.parent; parentRigid = parent.parent.GetComponent<Rigidbody>(), parent = parent.parent);
			if (parentRigid) {
				Disassemble parentDis = parentRigid.gameObject.GetComponent<Disassemble>();
				if (parentDis) {
					print ("pause parentdis: " + parentDis);
					parentDis.Pause (this);
				}
			}
		}
	}

	void UnPauseParent () {
		if (transform.parent) {
			Rigidbody parentRigid = transform.parent.GetComponent<Rigidbody>();
			for (Transform parent = transform.parent; !parentRigid && parent.parent; parentRigid = parent.parent.GetComponent<Rigidbody>(), parent = parent.parent);
			if (parentRigid) {
				Disassemble parentDis = parentRigid.gameObject.GetComponent<Disassemble>();
				if (parentDis) {
					parentDis.UnPause (this);
				}
			}
		}
	}

	/// <summary>
	/// The former parent chain's bodies are gathered before detaching. Their centers of mass are
	/// reset after the next physics step, since child colliders shape a compound body's center of
	/// mass.
	/// </summary>
	void UnParent () {
		if (transform.parent) {
			Rigidbody[] parentRigids = transform.parent.GetComponentsInParent<Rigidbody>();
			transform.parent = null;

			StartCoroutine (DoResetCenterOfMass(parentRigids));
		}
	}
	IEnumerator DoResetCenterOfMass(Rigidbody[] parentRigids) {
		yield return new WaitForFixedUpdate();
		foreach (Rigidbody parentRigid in parentRigids) {
			if (parentRigid) {
				parentRigid.ResetCenterOfMass ();
			}
		}
	}

	/// <summary>
	/// Freezes a dynamic body by making it kinematic and storing its velocities. rigidPaused stops
	/// a second pause from overwriting the stored values.
	/// </summary>
	void Pause (Disassemble childDis) {
		if (GetComponent<Rigidbody> () && !GetComponent<Rigidbody> ().isKinematic && !rigidPaused) {
			print (gameObject + " pause physics");
			rigidVelocity = GetComponent<Rigidbody> ().velocity;
			rigidAngularVelocity = GetComponent<Rigidbody> ().angularVelocity;
			GetComponent<Rigidbody> ().isKinematic = true;
			rigidPaused = true;
		}
	}

	/// <summary>
	/// Restores the velocities saved by Pause and wakes the body, but only if it is still kinematic
	/// and paused.
	/// </summary>
	void UnPause (Disassemble childDis) {
		if (GetComponent<Rigidbody> () && GetComponent<Rigidbody> ().isKinematic && rigidPaused) {
			print (gameObject + " unpause physics");
			GetComponent<Rigidbody> ().isKinematic = false;
			GetComponent<Rigidbody> ().velocity = rigidVelocity;
			GetComponent<Rigidbody> ().angularVelocity = rigidAngularVelocity;
			GetComponent<Rigidbody> ().WakeUp ();
			rigidVelocity = Vector3.zero;
			rigidAngularVelocity = Vector3.zero;
			rigidPaused = false;
		}
	}

	/// <summary>
	/// Makes this body dynamic and frees every body joint-connected to it, following joints
	/// recursively but keeping those bodies attached. Every other child part with a rigidbody is
	/// taken fully off with two steps.
	/// </summary>
	void SetGravity () {
		List<GameObject> gos = new List<GameObject> ();
		Rigidbody rigid = GetComponent<Rigidbody>();
		if (rigid) {
			rigid.isKinematic = false;
			rigid.useGravity = true;
		}
		gos.AddRange (GetConnectedToMe (gameObject));
		Rigidbody[] children = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody child in children) {
			if (child.gameObject == gameObject) {
				continue;
			}
			if (gos.Contains(child.gameObject)) {
				continue;
			}
			Disassemble dis = child.gameObject.GetComponent<Disassemble>();
			if (dis) {
				dis.OnDisassemble ();
				dis.OnDisassemble ();
			}
		}
	}

	List<GameObject> GetConnectedToMe (GameObject me) {
		List<GameObject> result = new List<GameObject> ();
		Joint[] joints = me.GetComponents<Joint>();
		foreach (Joint joint in joints) {
			if (joint && joint.connectedBody) {
				result.Add (joint.connectedBody.gameObject);
				joint.connectedBody.isKinematic = false;
				joint.connectedBody.useGravity = true;
				joint.connectedBody.constraints = RigidbodyConstraints.None;

				result.AddRange (GetConnectedToMe (joint.connectedBody.gameObject));
			}
		}
		return result;
	}

	/// <summary>
	/// Removes the component along the given normal; this is a true projection only when the normal
	/// has unit length.
	/// </summary>
	Vector3 ProjectOntoPlane (Vector3 project, Vector3 plane) {
		return project - Vector3.Dot (project, plane) * plane;
	}

	/// <summary>
	/// Plays from a temporary, unparented object, so the sound stays where it started and is
	/// destroyed after the clip's length.
	/// </summary>
	void PlayOneShot (AudioClip clip) {
		GameObject go = new GameObject ("Disassemble sound");
		AudioSource source = go.AddComponent<AudioSource> ();
		go.transform.position = transform.position;
		source.playOnAwake = false;
		source.clip = clip;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.spatialBlend = 1;
		source.Play ();
		Destroy (go, clip.length);
	}

	/// <summary>
	/// Draws an orange ray of length constrainDistance along the slide axis when the object is
	/// selected in the editor.
	/// </summary>
	protected void OnDrawGizmosSelected () {
		if (constrainDirection != Vector3.zero) {
			Gizmos.color = new Color (1, 0.5f, 0);
			Gizmos.DrawRay (transform.position, constrainDistance * transform.TransformDirection (constrainDirection).normalized);
		}
	}
}
