/*
 * An orbiting camera controller driven by mouse, touch and a stylus tracker. Each LateUpdate it
 * splits touches into a main and a strafe touch, selects objects with tap raycasts, orbits or
 * pinch-zooms around a hidden pivot transform, strafes from an on-screen look zone or the
 * keyboard, and then eases the camera to face the pivot. Dead-zone and GUI rectangles are cleared
 * at the end of each LateUpdate, so callers must register them again every frame before it runs.
 * Dragging a selected rigidbody hooks it to a kinematic spring joint that a coroutine moves each
 * frame. Start clones the main camera into a render-only secondary camera, which the GameManager's
 * 3D viewing modes place beside the main view for stereo, or hand over to VRMouseOrbit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MouseOrbit : MonoBehaviour {
	public Transform target;
	/// <summary>
	/// Pivot created in Start; orbiting, zoom and distance limits are measured from it, and the
	/// camera always turns toward it.
	/// </summary>
	private Transform cameraTarget;
	/// <summary>
	/// Drives tap selection, orbit and pinch; with two fingers it is whichever touch is not in the
	/// camera look zone.
	/// </summary>
	private Touch mainTouch;
	/// <summary>
	/// The touch in the camera look zone; GetInputMousePosition reports it whenever any touch
	/// exists, and LateUpdate resets it to mainTouch near the end of each frame.
	/// </summary>
	private Touch strafeTouch;
	public bool attachToCenterOfMass = false;
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	
	public float yMinLimit = -80f;
	public float yMaxLimit = 80f;
	/// <summary>
	/// True while the DragObject coroutine runs; it blocks the orbit/pinch branch and new drags.
	/// </summary>
	public bool isDragging = false;
	/// <summary>
	/// Set while the dragged Disassemble reports InProgress, cleared when it reports Disassembled
	/// or the drag ends.
	/// </summary>
	public bool isProgressDrag = false;
	public float distanceMin = 0.1f;
	public float distanceMax = 250f;
	
	public float spring = 50.0f;
	public float damper = 5.0f;
	public float drag = 10.0f;
	public float angularDrag = 5.0f;
	/// <summary>
	/// Used as the spring joint's maxDistance.
	/// </summary>
	public float dragDistance = .01f;
	public SpringJoint springJoint;
	private List<Rect> guiElements = new List<Rect>();
	private List<Rect> deadZones = new List<Rect>();
	/// <summary>
	/// Touch count from the previous frame; a frame after a two-finger gesture neither selects nor
	/// orbits, so lifting one finger of a pinch is not taken as a tap.
	/// </summary>
	public int lastTouchCount = 0;
	/// <summary>
	/// Divisor on input deltas; SetScale never lets it be zero.
	/// </summary>
	private float scale = 1.0f;
	private bool turnOn3D = false;
	/// <summary>
	/// Wiggle angle so far; it oscillates between 0 and leftRightSeparation.
	/// </summary>
	private float leftRightState = 0.0f;
	private bool leftRightDirection;
	/// <summary>
	/// Wiggle range in degrees, and also the angle the secondary camera is turned around the pivot
	/// in the stereo modes.
	/// </summary>
	public float leftRightSeparation = 1.0f;
	/// <summary>
	/// Wiggle speed in degrees per second of real time.
	/// </summary>
	public float leftRightIncrement = 16.0f;

	private Camera secondaryCamera;
	/// <summary>
	/// Screen aspect seen by SBS3D when it last set the camera aspects, used to notice a resolution
	/// change.
	/// </summary>
	private float screenAspect;
	/// <summary>
	/// Rect with a top-left origin: each hit test flips input y with Screen.height - y. Until it is
	/// set it is empty and contains no point.
	/// </summary>
	private Rect cameraLookZone;
	private float cameraLookScale = 1.0f;
	/// <summary>
	/// Look-zone state: 0 none, 1 a touch began in the zone, 2 that touch is moving in the zone. It
	/// falls back to 0 when all input stops.
	/// </summary>
	private int hitCameraLook = 0;
	/// <summary>
	/// Real time is used instead of Time.deltaTime so the camera keeps moving when Time.timeScale
	/// is 0.
	/// </summary>
	private float realTime = 0;
	private float realDeltaTime = 0;

	/// <summary>
	/// Mouse-look state for DoMouseLook: total and smoothed deltas, clamp ranges in degrees, and
	/// smoothing divisors.
	/// </summary>
	private Vector2 _mouseAbsolute;
	private Vector2 _smoothMouse;
	private Vector2 clampInDegrees = new Vector2(360, 180);
	private Vector2 smoothing = new Vector2(3, 3);
	private bool lockCursor = false;

	private Vector2 targetDirection;
	private Vector2 targetCharacterDirection;

	public GvrReticle reticle;
	/// <summary>
	/// Update hides the reticle once realTime is more than 5 seconds past this value.
	/// </summary>
	private float reticleActiveTime;

	[AddComponentMenu("Camera-Control/Mouse Orbit")]
	protected void Start () {
		// Seeds the clock so the first Update delta is small.
		realTime = Time.realtimeSinceStartup;
		// The pivot starts at the inspector-set target's position; target is then cleared so
		// nothing is selected at start.
		GameObject go = new GameObject();
		cameraTarget = go.transform;
		SetCameraTarget ();
		target = null;

		// The clone copies every component of the main camera; audio, control, UI-enabler and fog
		// components are stripped so it only renders.
		secondaryCamera = GameObject.Instantiate(Camera.main);
		AudioListener audioListener = secondaryCamera.GetComponent<AudioListener>();
		Destroy (audioListener);
		MouseOrbit mouseOrbit = secondaryCamera.GetComponent<MouseOrbit>();
		Destroy (mouseOrbit);
		VRMouseOrbit vrMouseOrbit = secondaryCamera.GetComponent<VRMouseOrbit>();
		Destroy (vrMouseOrbit);
		VRUIEnabler[] vrUIEnablers = secondaryCamera.GetComponentsInChildren<VRUIEnabler>();
		foreach (VRUIEnabler vrUIEnabler in vrUIEnablers) {
			Destroy (vrUIEnabler);
		}
		WaterFog waterFog = secondaryCamera.GetComponent<WaterFog>();
		Destroy (waterFog);	// Important; this was making for quite a dark scene to look at
		// Needs the main camera to have at least one child; GetChild(0) throws otherwise.
		Destroy(secondaryCamera.gameObject.transform.GetChild(0).gameObject);	// Ocean Editor's oceanFoam

		secondaryCamera.name = "Secondary Camera";
		// Stays off until a 3D viewing mode turns it on.
		secondaryCamera.enabled = false;

		// Make the rigid body not change rotation
		if (GetComponent<Rigidbody>()) {
			GetComponent<Rigidbody>().freezeRotation = true;
		}
		// Baseline for DoMouseLook; ResetTargetDirection sets it again.
		targetDirection = transform.localRotation.eulerAngles;
	}
	
	/// <summary>
	/// Adds each rect not already held; LateUpdate empties the list every frame.
	/// </summary>
	public void SetGuiElements(Rect[] guiRects) {
		foreach (Rect rect in guiRects) {
			if (!guiElements.Contains(rect)) {
				guiElements.Add (rect);
			}
		}
	}
	/// <summary>
	/// Adds each rect not already held; ProcessHitDeadZone tests against them until LateUpdate
	/// clears the list.
	/// </summary>
	public void SetDeadZones(Rect[] deadRects) {
		foreach (Rect rect in deadRects) {
			if (!deadZones.Contains(rect)) {
				deadZones.Add (rect);
			}
		}
	}
	public void SetCameraLookZone(Rect cameraLookRect) {
		cameraLookZone = cameraLookRect;
	}
	/// <summary>
	/// Zero becomes 1 because StrafeCamera divides by this value.
	/// </summary>
	public void SetCameraLookScale(float camScale) {
			if (camScale == 0.0f) {
			camScale = 1.0f;
		}
		cameraLookScale = camScale;
	}

	/// <summary>
	/// Zero becomes 1 because every orbit, pinch and look delta is divided by this value.
	/// </summary>
	public void SetScale(float guiScale) {
		if (guiScale == 0.0f) {
			guiScale = 1.0f;
		}
		scale = guiScale;
	}

	/// <summary>
	/// Does nothing without a target; receivers are optional, so objects without the handler ignore
	/// the message.
	/// </summary>
	public void HighlightSelected(bool hilite) {
		if (target) {
			if (hilite) {
				target.gameObject.SendMessage("OnSelected", null, SendMessageOptions.DontRequireReceiver);
			} else {
				target.gameObject.SendMessage("OnDeselected", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	protected void Update() {
		// Unscaled time between frames, shared by the look, pinch, strafe, wiggle and
		// distance-correction steps in LateUpdate.
		realDeltaTime = Time.realtimeSinceStartup - realTime;
		realTime = Time.realtimeSinceStartup;

		if (reticle != null && reticle.gameObject.activeSelf && (realTime - reticleActiveTime) > 5)
			reticle.gameObject.SetActive(false);
	}

	protected void LateUpdate () {
		// Refreshes the tap counts that GetTapCount reads below.
		TouchTracker.UpdateTapCount(scale);
		
		if (Input.touchCount == 1) {
			mainTouch = Input.GetTouch (0);
			strafeTouch = mainTouch;
		}

		// With two fingers the touch in the look zone becomes strafeTouch so the other one orbits;
		// if both are in it, touch 0 is used for look.
		if (Input.touchCount > 1) {
			Touch touch1 = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);

			mainTouch = touch1;
			strafeTouch = touch2;

			bool touch1InCameraLook = ProcessHitCameraLook (touch1.position);
			bool touch2InCameraLook = ProcessHitCameraLook (touch2.position);
			if (touch1InCameraLook || touch2InCameraLook) {
				if (touch1InCameraLook) {
					mainTouch = touch2;
					strafeTouch = touch1;
				} else if (touch2InCameraLook) {
					mainTouch = touch1;
					strafeTouch = touch2;
				}
			}
		}

		// Any finger or a stylus phase counts as input; with none, the look state is reset in the
		// else branch.
		if (Input.touchCount > 0 || StylusTracker.IsValidTouchPhase()) {
			// A single tap: the main touch ends with tap count 1 and the last frame was not a
			// two-finger gesture, or the stylus ends with one tap.
			if (((Input.touchCount > 0) && mainTouch.phase == TouchPhase.Ended && TouchTracker.GetTapCount(mainTouch) == 1 && lastTouchCount != 2) || (StylusTracker.touchPhase == TouchPhase.Ended && StylusTracker.GetTapCount()	== 1)) {
				StylusTracker.Reset();
				
				// With zero or one touch the position checked is the strafe touch, equal to the
				// main touch here, or the mouse; taps on GUI, dead zones or the look zone never
				// select.
				if (Input.touchCount < 2) {
					if (ProcessHitGUI(GetInputMousePosition()) || ProcessHitDeadZone(GetInputMousePosition()) || ProcessHitCameraLook(GetInputMousePosition())) {
						return;
					}
				}
				if (Input.touchCount == 2) {
					if (ProcessHitGUI (mainTouch.position) || ProcessHitDeadZone (mainTouch.position)) {
						return;
					}
				}

				// A held right button means look mode, so clicks don't select.
				if (Input.GetMouseButton (1)) {
					return;
				}

				// Touch down, possible chance of pressing down on the detail screen
				Ray ray = FindCameraScreenPointToRay(Input.touchCount > 0 ? mainTouch.position : Input.mousePosition);
				// Only colliders on these two layers can be selected.
				int lmTouch = LayerMask.GetMask("ConcaveRehit") | LayerMask.GetMask("ShatterTool");
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit, 1000.0f, lmTouch)) {
					// Tapping the current target again only sends OnTouch; a new hit deselects the
					// old target, selects the new one and may move the pivot.
					// FindHitTargetTransform can itself clear target before this comparison.
					if (FindHitTargetTransform(hit.collider.transform) == target) {
						target.gameObject.SendMessage ("OnTouch", null, SendMessageOptions.DontRequireReceiver);
					} else {
						if (target) {
							target.gameObject.SendMessage("OnDeselected", null, SendMessageOptions.DontRequireReceiver);
						}
						target = FindHitTargetTransform(hit.collider.transform);
						target.gameObject.SendMessage("OnSelected", null, SendMessageOptions.DontRequireReceiver);
						target.gameObject.SendMessage ("OnTouch", null, SendMessageOptions.DontRequireReceiver);
						if (GameManager.GetInstance().GetFocusOnSelected()) {
							SetCameraTarget ();
						}
					}
				}
			}
			else if (Input.touchCount > 0 && strafeTouch.phase == TouchPhase.Ended) {
				if (ProcessHitCameraLook (GetInputMousePosition())) {
					hitCameraLook = 0;
				}
			} else if (Input.touchCount > 0 && (mainTouch.phase == TouchPhase.Began || strafeTouch.phase == TouchPhase.Began) || StylusTracker.touchPhase == TouchPhase.Began) {
				if (hitCameraLook == 0 && ProcessHitCameraLook (GetInputMousePosition())) {
					hitCameraLook = 1;
				} else if (ProcessHitGUI(Input.touchCount > 0 ? mainTouch.position : Input.mousePosition)) {
					return;
				}
			} else if (Input.touchCount > 0 && !isDragging && (mainTouch.phase == TouchPhase.Moved || strafeTouch.phase == TouchPhase.Moved) || (!isDragging && StylusTracker.touchPhase == TouchPhase.Moved)) {
				if (hitCameraLook > 0  && ProcessHitCameraLook (GetInputMousePosition())) {
					hitCameraLook = 2;
				} else {
					if (ProcessHitDeadZone (GetInputMousePosition())) {
						return;
					}
				
					if (hitCameraLook == 2) {
						return;
					}
				}
				// The main finger turns the pivot around the camera, so the view turns in place.
				// Real delta over touch delta turns a per-sample delta into a per-frame one, e.g.
				// 10 px with ratio 1 and scale 1 gives 5 degrees of yaw.
				if (Input.touchCount == 2 && hitCameraLook == 2) {
					float cameraTargetScale = 1.0f;
					if (mainTouch.deltaTime != 0) {
						cameraTargetScale = realDeltaTime / mainTouch.deltaTime;
					}
					cameraTarget.transform.RotateAround (transform.position, Vector3.up, mainTouch.deltaPosition.x * 0.5f / scale * cameraTargetScale);
					cameraTarget.transform.RotateAround (transform.position, transform.right, -(mainTouch.deltaPosition.y * 0.5f / scale) * cameraTargetScale);
				} else if (Input.touchCount == 2 && hitCameraLook == 0) {
					if (mainTouch.deltaTime != 0 && strafeTouch.deltaTime != 0) {
						Vector2 spread = mainTouch.position - strafeTouch.position;
						// This backs each touch up by the part of its delta that falls within this
						// frame's real time, so prevSpread is the finger spread at the earlier sample.
						// For example, 20 px over a 0.02 s touch interval with 0.01 s of real
						// delta puts the point 10 px back.
						Vector2 prevMain = mainTouch.position - mainTouch.deltaPosition * realDeltaTime / mainTouch.deltaTime;
						Vector2 prevStrafe = strafeTouch.position - strafeTouch.deltaPosition * realDeltaTime / strafeTouch.deltaTime;
						Vector2 prevSpread = prevMain - prevStrafe;
						float moveDist = (spread.magnitude - prevSpread.magnitude) * 0.4f / scale;
						Vector3 moveVec = transform.position - cameraTarget.position;
						Vector3 moveAmt = -moveVec.normalized * moveDist * Mathf.Pow(moveVec.magnitude/15000.0f,0.333333f);
						moveVec = moveVec + moveAmt;
						// The move is skipped when it would leave the (distanceMin, distanceMax)
						// range.
						if (moveVec.magnitude > distanceMin && moveVec.magnitude < distanceMax) {
							transform.Translate(moveAmt, Space.World);
						}
					}
				} else if (hitCameraLook == 0 && lastTouchCount != 2) {
					// Single-pointer orbit when the pointer is off UI or in the look zone.
					// Example: Mouse X axis 1 with xSpeed 250 gives 250*0.4*0.06 = 6 degrees of
					// yaw at scale 1.
					if (ProcessHitGUI(GetInputMousePosition()) == false || ProcessHitCameraLook(GetInputMousePosition())) {
						if (Input.GetMouseButton (1) == false) {
							float angx = Input.GetAxis("Mouse X") * xSpeed * 0.4f * 0.06f / scale;
							float angy = Input.GetAxis("Mouse Y") * ySpeed * 0.4f * 0.06f / scale;
							transform.RotateAround (cameraTarget.position, Vector3.up, angx);
							// Pitch after the move, mapped from 0..360 to -180..180 (350 becomes
							// -10); the pitch step is applied only if the result stays strictly
							// inside the y limits.
							float x = transform.rotation.eulerAngles.x - angy;
							if (x > 180) {
								x -= 360;
							}
							if (x > yMinLimit && x < yMaxLimit) {
								transform.RotateAround (cameraTarget.position, transform.right, -angy);
							}
						}
					}
				}
			}
		} else {
			hitCameraLook = 0;
		}
		
		// Runs every frame, so keys and the look-zone joystick move the camera even when no branch
		// above applied.
		StrafeCamera (GetInputMousePosition());

		Vector3 diff = transform.position - (cameraTarget == null ? Vector3.zero : cameraTarget.position);
		// Each scroll unit moves 5 units toward the pivot, or away from it, unless that leaves the
		// distance range; with no pivot the world origin is used.
		Vector3 scrollStep = -diff.normalized * Input.GetAxis("Mouse ScrollWheel") * 5f;
		diff = diff + scrollStep;
		if (diff.magnitude > distanceMin && diff.magnitude < distanceMax) {
			transform.Translate(scrollStep, Space.World);
		}
		
		// From here on GetInputMousePosition reports the main touch, which is the position Drag
		// raycasts from.
		strafeTouch = mainTouch;

		if (!isDragging)
			Drag();

		// Pulls the camera back into range at a rate set by its distance, e.g. 300 units away with
		// dt 0.02 moves 6 units toward the pivot. Below distanceMin it is pushed outward the same
		// way.
		diff = transform.position - (cameraTarget == null ? Vector3.zero : cameraTarget.position);
		if (diff.magnitude > distanceMax) {
			transform.Translate(-diff * realDeltaTime, Space.World);
		}

			if (diff.magnitude < distanceMin) {
				transform.Translate(diff * realDeltaTime, Space.World);
			}
	
		Quaternion rotation = Quaternion.LookRotation((cameraTarget == null ? Vector3.zero : cameraTarget.position) - transform.position);
		// Covers 20% of the remaining turn toward the pivot each frame, so the view settles
		// smoothly after any jump of the pivot.
		transform.rotation = Quaternion.Slerp (transform.rotation, rotation, 0.2f);

		lastTouchCount = Input.touchCount;
		
		// Registered rectangles last one frame only.
		guiElements.Clear ();
		deadZones.Clear ();

		// Each 3D routine checks turnOn3D itself; when 3D is off the stereo modes disable the
		// secondary camera and restore the full-screen main view.
		switch (GameManager.GetInstance ().GetViewingMode3D ()) {
		case 0:
			Wiggle();
			break;
		case 1:
			CrossEye3D ();
			break;
		case 2:
			StraightEye3D();
			break;
		case 3:
			SBS3D ();
			break;
		case 4:
			// 3D already turned on in GuiScene
			break;
		}
	}
	
	/// <summary>
	/// Places the pivot at the target collider's bounds centre, or at its transform without a
	/// collider; does nothing when either transform is null.
	/// </summary>
	public void SetCameraTarget() {
		if (target != null && cameraTarget != null) {
			cameraTarget.rotation = target.rotation;
			if (target.GetComponent<Collider>()) {
				cameraTarget.position = target.GetComponent<Collider>().bounds.center;
			}
			else {
				cameraTarget.position = target.position;
			}
		}
	}
	/// <summary>
	/// Takes the current rotation as the new mouse-look baseline and drops the accumulated delta.
	/// </summary>
	public void ResetTargetDirection() {
		targetDirection = transform.localRotation.eulerAngles;
		_mouseAbsolute = Vector2.zero;
	}
	
    /// <summary>
    /// Wraps only once by 360 before clamping, e.g. -400 becomes -40 and is then clamped to [min,
    /// max].
    /// </summary>
    public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360F) {
			angle += 360F;
		}
		if (angle > 360F) {
			angle -= 360F;
		}
		return Mathf.Clamp (angle, min, max);
	}
	
	/// <summary>
	/// Starts a spring-joint drag when touch or stylus input begins or moves over a selected,
	/// rigidbody-backed object.
	/// </summary>
	public void Drag () {
		if (isDragging) {
			return;
		}
		if (!(Input.touchCount > 0 && (mainTouch.phase == TouchPhase.Began || mainTouch.phase == TouchPhase.Moved) || StylusTracker.IsValidTouchPhase() && StylusTracker.touchPhase == TouchPhase.Began) && !(Input.GetMouseButtonDown (0) && StylusTracker.touchPhase == TouchPhase.Moved)) {
			return;
		}
		
		RaycastHit hit;
		int lmTouch = LayerMask.GetMask("ConcaveRehit") | LayerMask.GetMask("ShatterTool");
		if (!Physics.Raycast (FindCameraScreenPointToRay(GetInputMousePosition()), out hit, 1000.0f, lmTouch))
		{
			return;
		}

		// Walks up to the TouchAnim owner; the hit is passed through unchanged.
		Transform hitTransform = FindHitTargetTransform(hit.collider.transform, hit, out hit);
		bool isSelected = false;
		// Only the current target or a TouchAnimSegment can be dragged, it must have a Rigidbody
		// or PrepRigidbody, and it must report itself selected.
		if (target != hitTransform && !hitTransform.GetComponent<TouchAnimSegment>()) {
			return;
		}
		if (!hitTransform.GetComponent<Rigidbody>() && !hitTransform.GetComponent<PrepRigidbody>()) {
			return;
		}
		if (hitTransform.GetComponent<TouchAnim>() && hitTransform.GetComponent<TouchAnim>().GetSelected() || hitTransform.GetComponent<TouchAnimSegment>() && hitTransform.GetComponent<TouchAnimSegment>().GetSelected()) {
				isSelected = true;
			} 
		if (!isSelected) {
			return;
		}
		Disassemble disassemble = hitTransform.GetComponent<Disassemble>();
		Rigidbody rb;
		// If the Disassemble refuses, its redirectDrag part is selected without highlight and
		// dragged in its place; if that also refuses, or there is none, nothing is dragged.
		if (disassemble != null && !disassemble.StartDrag (hit.point)) {
			if (disassemble.redirectDrag) {
				disassemble = disassemble.redirectDrag;
				disassemble.GetComponent<TouchAnim>().highlightOnSelect = false;
				disassemble.SendMessage("OnSelected", null, SendMessageOptions.DontRequireReceiver);
				if (!disassemble.StartDrag (hit.point)) {
					return;
				}
				rb = disassemble.GetComponent<Rigidbody>();
			} else {
				return;
			}
		} else {
			// Use character controller's rigid body if there is one
			// Set up rigidbody of character controller is contacted
			if (hit.collider is CharacterController) {
				rb = hit.collider.gameObject.GetComponent<Rigidbody>();
			} else {
				rb = hitTransform.GetComponent<Rigidbody>();
			}
		}
		// The kinematic dragger object is made once and reused by later drags.
		if (!springJoint) {
			GameObject go = new GameObject("Rigidbody dragger");
			Rigidbody body = go.AddComponent<Rigidbody>();
			springJoint = go.AddComponent<SpringJoint>();
			body.isKinematic = true;
		}
		
		springJoint.transform.position = hit.point;
		// Moves the anchor to the hit body's centre of mass, in the joint's local space, instead
		// of the hit point.
		if(attachToCenterOfMass) {
			Vector3 anchor = transform.TransformDirection(hit.rigidbody.centerOfMass) + hit.rigidbody.transform.position;
			anchor = springJoint.transform.InverseTransformPoint(anchor);
			springJoint.anchor = anchor;
		} else {
			springJoint.anchor = Vector3.zero;
		}
		
		springJoint.spring = spring;
		springJoint.damper = damper;
		springJoint.maxDistance = dragDistance;
		// Constrained Disassemble parts are not connected; DoDrag moves them until they report
		// Disassembled, and then DragObject connects the body.
		if (disassemble == null || !disassemble.HasConstraints ()) {
			springJoint.connectedBody = rb;
		}
		
		if (!isDragging) {
			isDragging = true;
			// The hit distance fixes how deep along the pointer ray the joint follows.
			StartCoroutine (DragObject (disassemble, hit.distance));
		}
	}
		
	/// <summary>
	/// Runs once per frame while ContinueDrag holds, moving the joint along the mouse ray and
	/// feeding Disassemble. The body's drag values are raised for the drag and restored afterwards.
	/// </summary>
	public IEnumerator DragObject (Disassemble disassemble, float distance) {
		float oldDrag = 0.0f;
		float oldAngularDrag = 0.0f;
		if (springJoint.connectedBody) {
			oldDrag = springJoint.connectedBody.drag;
			oldAngularDrag = springJoint.connectedBody.angularDrag;
			springJoint.connectedBody.drag = drag;
			springJoint.connectedBody.angularDrag = angularDrag;
		}
	 	while (ContinueDrag()) {
			Ray ray = FindCameraScreenPointToRay(Input.mousePosition);
			springJoint.transform.position = ray.GetPoint(distance);
			if (disassemble) {
				disassemble.DoDrag (springJoint.transform.position);
				if ((disassemble.constrainDirection != Vector3.zero || disassemble.rotationDirection != Vector3.zero)) {
					if (disassemble.GetDisassembleState () == DisassembleState.InProgress) {
						isProgressDrag = true;
					} else if (disassemble.GetDisassembleState () == DisassembleState.Disassembled) {
						isProgressDrag = false;
						if (!springJoint.connectedBody) {
							springJoint.connectedBody = disassemble.GetComponent<Rigidbody>();
							oldDrag = springJoint.connectedBody.drag;
							oldAngularDrag = springJoint.connectedBody.angularDrag;
							springJoint.connectedBody.drag = drag;
							springJoint.connectedBody.angularDrag = angularDrag;
						}
					}
				}
			}
			// Waits one frame.
			yield return 0;
		}
		// Clears the flags and disconnects the body so the joint no longer pulls it once the drag
		// ends.
		isDragging = false;
		isProgressDrag = false;
		if (disassemble) {
			disassemble.StopDrag ();
		}
		if (springJoint.connectedBody) {
			springJoint.connectedBody.drag = oldDrag;
			springJoint.connectedBody.angularDrag = oldAngularDrag;
			// Else we keep moving the previously disassembled object
			springJoint.connectedBody = null;
		}
	}

	/// <summary>
	/// Ends the drag when a single touch enters the look zone or all touch and stylus input stops.
	/// </summary>
	public bool ContinueDrag() {
		if (Input.touchCount == 1 && ProcessHitCameraLook (mainTouch.position)) {
			return false;
		}
		return (Input.touchCount > 0 || StylusTracker.IsValidTouchPhase());
	}

	/// <summary>
	/// Raycasts through the EventSystem; any hit on a UI element counts.
	/// </summary>
	public bool ProcessHitGUI(Vector3 screenPos) {
		bool hitUI = false;
		
		var eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		eventData.position = new Vector2(screenPos.x, screenPos.y);
		
		List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
		eventData.pointerId = -1;
		UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventData, results);
		foreach(var res in results)
		{
			hitUI = true;	// Hit it
			break;
		}
		return hitUI;
	}

	/// <summary>
	/// Screen input has a bottom-left origin and the zones a top-left one, so y is flipped; e.g. y
	/// 100 on a 1080 px screen becomes 980.
	/// </summary>
	public bool ProcessHitDeadZone(Vector3 screenPos) {
		bool hitUI = false;
		Vector3 ev = new Vector3(screenPos.x, Screen.height - screenPos.y, 0.0f);
		foreach (Rect guiElement in deadZones) {
			if (guiElement.Contains (ev)) {
				hitUI = true;
				break;
			}
		}
		return hitUI;
	}

	/// <summary>
	/// Same y flip as the dead-zone test, against the one look-zone rect.
	/// </summary>
	public bool ProcessHitCameraLook(Vector3 screenPos) {
		bool hitUI = false;
		Vector3 ev = new Vector3(screenPos.x, Screen.height - screenPos.y, 0.0f);
		if (cameraLookZone.Contains (ev)) {
			hitUI = true;
		}
		return hitUI;
	}

	/// <summary>
	/// Smoothed mouse look: each call moves the smoothed delta a third of the way to the new one (3
	/// from 0 gives 1) and adds it to the total.
	/// </summary>
	void DoMouseLook(float deltax, float deltay) {
		Quaternion yRotation = Quaternion.Euler(targetDirection);
		Quaternion characterRotation = Quaternion.Euler(targetCharacterDirection);
		Vector2 mouseDelta = new Vector2(deltax, deltay);

		_smoothMouse.x = Mathf.Lerp(_smoothMouse.x, mouseDelta.x, 1f/smoothing.x);
		_smoothMouse.y = Mathf.Lerp(_smoothMouse.y, mouseDelta.y, 1f/smoothing.y);
			 _mouseAbsolute += _smoothMouse;
		
		if (clampInDegrees.x < 360)
			_mouseAbsolute.x = Mathf.Clamp(_mouseAbsolute.x, -clampInDegrees.x * 0.5f, clampInDegrees.x * 0.5f);

		Quaternion xRotation = Quaternion.AngleAxis(-_mouseAbsolute.y, yRotation * Vector3.right);
		transform.localRotation = xRotation;
		
		// The pitch clamp (±90 with a 180-degree range) comes after xRotation was built, so it
		// limits the total from the next call on; yaw is unclamped while its range is 360.
		if (clampInDegrees.y < 360)
			_mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, -clampInDegrees.y * 0.5f, clampInDegrees.y * 0.5f);
		
		transform.localRotation *= yRotation;
	
		Quaternion yRotationX = Quaternion.AngleAxis(_mouseAbsolute.x, transform.InverseTransformDirection (Vector3.up));
		transform.localRotation *= yRotationX;
	}

	/// <summary>
	/// While touching, this is the look-zone finger, or the main touch once LateUpdate has reset
	/// strafeTouch.
	/// </summary>
	private Vector2 GetInputMousePosition() {
		if (Input.touchCount > 0) {
			return strafeTouch.position;
		}
		return Input.mousePosition;
	}

	/// <summary>
	/// Treats the look zone as a joystick: the centre fifth of the zone is dead, and elsewhere the
	/// offset from the centre along the larger axis, less half the dead zone, sets the speed.
	/// </summary>
	private void StrafeCamera(Vector2 touchPosition) {
		Vector3 moveDir = Vector2.zero;
		if (Input.touchCount > 0 || StylusTracker.IsValidTouchPhase())  {
			if (ProcessHitCameraLook (touchPosition) && hitCameraLook > 0) {
				Vector2 ev = new Vector2(touchPosition.x, Screen.height - touchPosition.y);
				Rect rectDiag = cameraLookZone;
				rectDiag.x += (2.0f*cameraLookZone.width/5.0f);
				rectDiag.y += (2.0f*cameraLookZone.height/5.0f);
				rectDiag.width = cameraLookZone.width/5.0f;
				rectDiag.height = cameraLookZone.height/5.0f;
				if (rectDiag.Contains (ev)) {
					return;
				}
				// Example: a 500 px wide zone at x 0 has a 100 px dead zone from 200 to 300; a
				// touch at x 450 gives 200 - 50 = 150 px to the right.
				moveDir = (Vector3)(ev - cameraLookZone.center);
				if (Mathf.Abs (moveDir.x) > Mathf.Abs (moveDir.y)) {
					moveDir = new Vector3(moveDir.x - Mathf.Sign (moveDir.x) * rectDiag.width/2.0f, 0.0f);
				} else {
					moveDir = new Vector3(0.0f, -(moveDir.y - Mathf.Sign (moveDir.y) * rectDiag.height/2.0f));
				}
			}
		}
		// The right mouse button turns the pivot around the camera, so the view turns in place,
		// and locks the cursor while held.
		if (Input.touchCount == 0 && Input.GetMouseButton (1)) {
			float angx = Input.GetAxis("Mouse X") * 4.0f / scale;
			float angy = Input.GetAxis("Mouse Y") * 4.0f / scale;
			// Shouldn't happen but it does, so I'm not sure what's going on; maybe keeping track of 3D mode changes
			if (cameraTarget != null) {
				cameraTarget.transform.RotateAround (transform.position, Vector3.up, angx);
				cameraTarget.transform.RotateAround (transform.position, transform.right, -angy);
			}
			Cursor.lockState = CursorLockMode.Locked;
		}
		else {
			Cursor.lockState = CursorLockMode.None;
		}
		// Keys replace the touch direction; when several are held, the later test wins. The step
		// sizes come from the look zone, so with an empty zone the keys do not move the camera.
		if (Input.GetKey (KeyCode.W)) {		// Up
			moveDir = new Vector3(0.0f, cameraLookZone.height/5.0f);
		}
		if (Input.GetKey (KeyCode.A)) {		// Left
			moveDir = new Vector3(-cameraLookZone.width/5.0f, 0.0f);
		}
		if (Input.GetKey (KeyCode.S)) {		// Down
			moveDir = new Vector3(0.0f, -cameraLookZone.height/5.0f);
		}
		if (Input.GetKey (KeyCode.D)) {		// Right
			moveDir = new Vector3(cameraLookZone.width/5.0f, 0.0f);
		}
		if (Input.GetKey (KeyCode.E) || Input.GetKey (KeyCode.Space)) {		// Forwards
			moveDir = new Vector3(0.0f, 0.0f, cameraLookZone.height/5.0f);
		}
		if (Input.GetKey (KeyCode.Q) || Input.GetKey (KeyCode.LeftShift)) {		// Backwards
			moveDir = new Vector3(0.0f, 0.0f, -cameraLookZone.height/5.0f);
		}
		if (Input.GetKey (KeyCode.Escape)) {		// Unconstrained
			Cursor.lockState = CursorLockMode.None;
		}
		// Square-law speed: 150 px with cameraLookScale 1 gives 0.32*(37.5)^2 = 450 units per
		// second of real time.
		float x = 0.32f * Mathf.Sign(moveDir.x) * Mathf.Pow (moveDir.x * 0.25f / cameraLookScale, 2.0f) * realDeltaTime;
		float y = 0.32f * Mathf.Sign(moveDir.y) * Mathf.Pow (moveDir.y * 0.25f / cameraLookScale, 2.0f) * realDeltaTime;
		float z = 0.32f * Mathf.Sign(moveDir.z) * Mathf.Pow (moveDir.z * 0.25f / cameraLookScale, 2.0f) * realDeltaTime;
		// moveDir.y is applied along the camera's forward axis and moveDir.z along its up axis.
		Vector3 step = new Vector3(x, z, y);
		Vector3 translate = transform.TransformDirection(step);

		// Don't let the translation go too far away
		Vector3 translatePos = transform.position + translate;
		// Measured from the world origin, not the pivot: a step ending past distanceMax becomes a
		// move of the overshoot length back toward the origin.
		if (translatePos.magnitude > distanceMax) {
			translate = (distanceMax - translatePos.magnitude) * translatePos.normalized;
		}
		transform.Translate(translate, Space.World);
		// Things seem to work better if the camara target moved by this as well
		if (cameraTarget) {
			// Moving the pivot by the same step keeps the orbit distance unchanged.
			cameraTarget.transform.Translate (translate, Space.World);
		}
	}

	/// <summary>
	/// With split-screen 3D the ray comes from the first enabled camera whose viewport holds the
	/// point; otherwise it comes from the main camera.
	/// </summary>
	public Ray FindCameraScreenPointToRay(Vector3 screenPos) {
		if (turnOn3D) {
			foreach (Camera cam in Camera.allCameras) {
				Vector3 vp = cam.ScreenToViewportPoint(screenPos);
				if (vp.x >= 0.0f && vp.x <= 1.0f && vp.y >= 0.0f && vp.y <= 1.0f) {
					return cam.ScreenPointToRay(screenPos);
				}
			}
		}
		return Camera.main.ScreenPointToRay(screenPos);
	}

	/// <summary>
	/// Only viewing mode 4 swaps cameras: it hands the secondary camera to the VRMouseOrbit on this
	/// object and disables this component, so its Update and LateUpdate stop until 3D is turned
	/// off.
	/// </summary>
	public void TurnOn3D(bool turnOn) {
		turnOn3D = turnOn;
		if (turnOn3D) {
			if (GameManager.GetInstance().GetViewingMode3D () == 4) {
				secondaryCamera.enabled = true;
				// Here we turn on VR for exploring, turn off when we step back
				VRMouseOrbit vrOrbitController = GetComponent<VRMouseOrbit>();
				vrOrbitController.SetSecondaryCamera(secondaryCamera);
				vrOrbitController.VREnable ();
				enabled = false;
			}
		}
		else {
			if (GameManager.GetInstance().GetViewingMode3D () == 4) {
				secondaryCamera.enabled = false;
				Camera.main.rect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);
				VRMouseOrbit vrOrbitController = GetComponent<VRMouseOrbit>();
				vrOrbitController.VRDisable();
				enabled = true;
			}
		}
	}

	public bool IsTurnOn3D() {
		return turnOn3D;
	}

	/// <summary>
	/// Overload for callers that need no hit data.
	/// </summary>
	private Transform FindHitTargetTransform(Transform colliderTrans) {
		RaycastHit tmp = new RaycastHit();
		return FindHitTargetTransform (colliderTrans, tmp, out tmp);
	}

	/// <summary>
	/// Redirects temporary ConcaveRehit colliders to their parent, then climbs to the nearest
	/// TouchAnim; if none is found, the topmost ancestor is returned.
	/// </summary>
	private Transform FindHitTargetTransform(Transform colliderTrans, RaycastHit hit0, out RaycastHit hit) {
		// Support for ConcaveRehit temporary objects hitCone, etc
		ConcaveRehit concaveRehit = colliderTrans.GetComponent<ConcaveRehit>();
		if (concaveRehit && concaveRehit.parentObject) {
			colliderTrans = concaveRehit.parentObject.transform;
		}
		TouchAnim hitTarget = colliderTrans.GetComponent<TouchAnim>();
		// Find the first target/selection containing TouchAnim component
		Transform currentTarget = colliderTrans;
		hit = hit0;
		while (!hitTarget && colliderTrans.parent) {
			hitTarget = colliderTrans.parent.GetComponent<TouchAnim>();
			currentTarget = colliderTrans.parent;
			colliderTrans = colliderTrans.parent;
		}
		// Fix selection issue, always set TouchAnim highlight on select. So far, always sending 
		// the deselect message makes sure it is highlighting
		if (hitTarget && !hitTarget.highlightOnSelect) {
			hitTarget.highlightOnSelect = true;
			hitTarget.OnDeselected();
			if (target) {
				target.gameObject.SendMessage("OnDeselected", null, SendMessageOptions.DontRequireReceiver);
			}
			target = null;
		}
		return currentTarget;
	}
	
	public Transform GetCameraTarget() {
		return cameraTarget;
	}

	/// <summary>
	/// Rocks the camera around the pivot between 0 and leftRightSeparation degrees. Example:
	/// increment 16, separation 1 and dt 0.02 give 0.32 degrees per frame, so it reverses after
	/// about four frames.
	/// </summary>
	public void Wiggle() {
		if (turnOn3D) {
			float timeChange = realDeltaTime;
			if (leftRightDirection) {
				transform.RotateAround (cameraTarget.position, transform.up, leftRightIncrement*timeChange);
			} else {
				transform.RotateAround (cameraTarget.position, transform.up, -leftRightIncrement*timeChange);
			}
			if (leftRightDirection) {
				leftRightState = leftRightState + leftRightIncrement*timeChange;
			} else {
				leftRightState = leftRightState - leftRightIncrement*timeChange;
			}
			print (leftRightState);
			if (leftRightState > leftRightSeparation && leftRightDirection == true) {
				leftRightDirection = !leftRightDirection;
			}
			if (leftRightState < 0.0f && leftRightDirection == false) {
				leftRightDirection = !leftRightDirection;
			}
		}
	}

	/// <summary>
	/// Main camera on the left half, secondary on the right, turned leftRightSeparation degrees
	/// around the pivot.
	/// </summary>
	public void CrossEye3D() {
		if (turnOn3D) {
			Camera.main.rect = new Rect (0.0f, 0.0f, 0.5f, 1.0f);
			secondaryCamera.transform.position = Camera.main.transform.position;
			secondaryCamera.transform.rotation = Camera.main.transform.rotation;
			secondaryCamera.transform.RotateAround (cameraTarget.position, transform.up, leftRightSeparation);
			secondaryCamera.rect = new Rect (0.5f, 0.0f, 0.5f, 1.0f);
			secondaryCamera.enabled = true;
		} else {
			if (secondaryCamera) {
				secondaryCamera.enabled = false;
			}
			Camera.main.rect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);
		}

	}

	/// <summary>
	/// Same as CrossEye3D with the halves swapped.
	/// </summary>
	public void StraightEye3D() {
		if (turnOn3D) {
			Camera.main.rect = new Rect (0.5f, 0.0f, 0.5f, 1.0f);
			secondaryCamera.transform.position = Camera.main.transform.position;
			secondaryCamera.transform.rotation = Camera.main.transform.rotation;
			secondaryCamera.transform.RotateAround (cameraTarget.position, transform.up, leftRightSeparation);
			secondaryCamera.rect = new Rect (0.0f, 0.0f, 0.5f, 1.0f);
			secondaryCamera.enabled = true;
		} else {
			if (secondaryCamera) {
				secondaryCamera.enabled = false;
			}
			Camera.main.rect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// Halves as in StraightEye3D, each with its aspect doubled so the image is squeezed to half
	/// width.
	/// </summary>
	public void SBS3D() {
		if (turnOn3D) {
			// Left
			Camera.main.rect = new Rect (0.5f, 0.0f, 0.5f, 1.0f);
			secondaryCamera.transform.position = Camera.main.transform.position;
			secondaryCamera.transform.rotation = Camera.main.transform.rotation;
			secondaryCamera.transform.RotateAround (cameraTarget.position, transform.up, leftRightSeparation);
			// Right
			secondaryCamera.rect = new Rect (0.0f, 0.0f, 0.5f, 1.0f);
			// The reset-and-double runs only when the secondary camera was off or the screen ratio
			// changed, not every frame.
			if (secondaryCamera.enabled == false || (screenAspect != Screen.width / (float) Screen.height)) {
				Camera.main.ResetAspect ();
				secondaryCamera.ResetAspect ();
				screenAspect = Screen.width / (float)Screen.height;
				// Maintain 50% screen coverage 
				Camera.main.aspect = Camera.main.aspect * 2.0f;
				secondaryCamera.aspect = Camera.main.aspect;
			}
			secondaryCamera.enabled = true;
		} else {
			if (secondaryCamera) {
				// Aspects are reset only when leaving an active side-by-side view.
				if (secondaryCamera.enabled) {
					Camera.main.ResetAspect ();
					secondaryCamera.ResetAspect ();
				}
				secondaryCamera.enabled = false;
			}
			Camera.main.rect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);
		}
	}
}
