/*
 * Lets the user select and drag physics objects by gazing at them, in a gyro-steered split-screen
 * stereo view. Update turns the device attitude into this transform's rotation. LateUpdate then
 * handles taps and walking, drag start, the two-camera split, keyboard strafing and the reticle,
 * in that order. A tap picks the target along the gaze ray and notifies it with OnDeselected,
 * OnSelected and OnTouch messages. Drag attaches a shared kinematic SpringJoint at the hit point,
 * and the DragObject coroutine moves it along the gaze each frame until no touch, stylus or
 * controller input remains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/**
 * @description VR with touching and dragging physical objects
 */
[AddComponentMenu("VR/VRMouseOrbit")]
public class VRMouseOrbit : MonoBehaviour {
	/// <summary>
	/// Currently selected object; only the tap logic and FindHitTargetTransform change it, and Drag
	/// requires a hit on it unless the hit carries a TouchAnimSegment.
	/// </summary>
	public Transform target;
	float realTime;
	float realDeltaTime;

	/// <summary>
	/// Copy of the touch seen while exactly one finger was down; frames with other touch counts
	/// reuse the previous value.
	/// </summary>
	Touch mainTouch;

	/// <summary>
	/// Set while a DragObject coroutine runs; Drag returns at once and walking is suppressed while
	/// it is true.
	/// </summary>
	public bool isDragging = false;

	/// <summary>
	/// True while a constrained Disassemble is InProgress during a drag, so the joint is moving
	/// without an attached Rigidbody.
	/// </summary>
	public bool isProgressDrag = false;

	float leftRightSeparation;

	/// <summary>
	/// Copied onto the joint at each drag start; drag and angularDrag replace the held body's own
	/// values until the drag ends.
	/// </summary>
	public float spring = 50.0f;
	public float damper = 5.0f;
	public float drag = 10.0f;
	public float angularDrag = 5.0f;
	public float dragDistance = 0.01f;
	Camera secondaryCamera;

	public GvrReticle reticle;

	/// <summary>
	/// Created lazily in Drag on a kinematic dragger object and reused for every later drag.
	/// </summary>
	public SpringJoint springJoint;

	public float distanceMax = 100f;

	public float interPupilDistance = 0.0635f;

	float cameraPivotDistance = 50f;

	List<GameObject> listeners = new List<GameObject>();

	void Start () {
		realTime = Time.realtimeSinceStartup;

		// Small-angle conversion of eye spacing to degrees at the pivot: 0.0635 / 50 × 180 / π ≈
		// 0.073°.
		leftRightSeparation = interPupilDistance / cameraPivotDistance * 180/Mathf.PI;
	}

	/// <summary>
	/// Turns VR mode on: starts the gyro, shows the reticle and enables the VR input module, every
	/// child VRUIEnabler, this component and the controller tracker.
	/// </summary>
	public void VREnable() {
		//触发陀螺仪启动
		Input.gyro.enabled = true;

		reticle.gameObject.SetActive(true);
		VRInputModule inputModule = EventSystem.current.GetComponent<VRInputModule>();
		if (inputModule) {
			inputModule.enabled = true;
		}

		VRUIEnabler[] uiEnablers = GetComponentsInChildren<VRUIEnabler>();
		foreach (VRUIEnabler uiEnabler in uiEnablers) {
			uiEnabler.enabled = true;
		}

		VRMouseOrbit vrMouseOrbit = GetComponent<VRMouseOrbit>();
		if (vrMouseOrbit) {
			vrMouseOrbit.enabled = true;
		}

		VRControllerTracker.Init ();
	}

	/// <summary>
	/// Reverses VREnable for the reticle, input module, UI enablers, this component and the
	/// controller tracker; the gyro is left enabled.
	/// </summary>
	public void VRDisable() {
		reticle.gameObject.SetActive(false);
		VRInputModule inputModule = EventSystem.current.GetComponent<VRInputModule>();
		if (inputModule) {
			inputModule.enabled = false;
		}

		VRUIEnabler[] uiEnablers = GetComponentsInChildren<VRUIEnabler>();
		foreach (VRUIEnabler uiEnabler in uiEnablers) {
			uiEnabler.enabled = false;
		}

		VRMouseOrbit vrMouseOrbit = GetComponent<VRMouseOrbit>();
		if (vrMouseOrbit) {
			vrMouseOrbit.enabled = false;
		}

		VRControllerTracker.UnInit ();
	}

	/// <summary>
	/// Must be set before the first LateUpdate, since StraightEye3D positions this camera every
	/// frame.
	/// </summary>
	public void SetSecondaryCamera(Camera cam2) {
		secondaryCamera = cam2;
	}

	public void SetListeners(List<GameObject> listeners) {
		this.listeners = listeners;
	}

	void Update() {
		VRControllerTracker.UpdateTapCount (1f);

		realDeltaTime = Time.realtimeSinceStartup - realTime;
		realTime = Time.realtimeSinceStartup;

		if (SystemInfo.supportsGyroscope && Input.gyro.enabled) {
			//屏幕向上时
			Quaternion toOrientation = Quaternion.AngleAxis(90.0f, Vector3.right);
			Quaternion toOrientation2 = Quaternion.AngleAxis(-90.0f, Vector3.up);
			//四元素中W为最后一个
			Quaternion q = new Quaternion(Input.gyro.attitude.x, Input.gyro.attitude.y, -Input.gyro.attitude.z, -Input.gyro.attitude.w);
			// The attitude has z and w negated, then is pre-rotated 90° about x and −90° about y
			// before becoming this transform's world rotation.
			transform.rotation = toOrientation2 * toOrientation * q;
		}

		// Escape leaves VR mode through the MouseOrbit component, which must exist on the same
		// object.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			MouseOrbit mouseOrbit = GetComponent<MouseOrbit>();
			mouseOrbit.TurnOn3D(false);
		}
	}

	Transform FindHitTargetTransform(Transform colliderTrans) {
		RaycastHit tempHit;

		tempHit = new RaycastHit ();
		return FindHitTargetTransform (colliderTrans, tempHit, out tempHit);
	}

	/// <summary>
	/// Resolves a collider to the object that owns touch behaviour: a ConcaveRehit proxy is swapped
	/// for its parent object, then parents are climbed until one has a TouchAnim; if none does, the
	/// topmost ancestor is returned. When the found TouchAnim has highlightOnSelect off, it is
	/// switched on, it and the current target are deselected, and target becomes null. hit just
	/// echoes hit0.
	/// </summary>
	Transform FindHitTargetTransform(Transform colliderTrans, RaycastHit hit0, out RaycastHit hit) {
		ConcaveRehit concaveRehit = colliderTrans.GetComponent<ConcaveRehit> ();
		if (concaveRehit && concaveRehit.parentObject) {
			colliderTrans = concaveRehit.parentObject.transform;
		}

		TouchAnim touchAnim = colliderTrans.GetComponent<TouchAnim>();
		Transform hitTrans = colliderTrans;
		hit = hit0;
		while (!touchAnim && colliderTrans.parent) {
			touchAnim = colliderTrans.parent.GetComponent<TouchAnim> ();
			hitTrans = colliderTrans.parent;
			colliderTrans = colliderTrans.parent;
		}

		if (touchAnim) {
			print ("hit valid " + touchAnim.gameObject.name);
			if (!touchAnim.highlightOnSelect) {
				touchAnim.highlightOnSelect = true;
				touchAnim.OnDeselected ();
				if (target) {
					target.gameObject.SendMessage ("OnDeselected", null, SendMessageOptions.DontRequireReceiver);
				}
				target = null;
			}
		}

		return hitTrans;
	}

	void LateUpdate() {
		if (Input.touchCount == 1) {
			mainTouch = Input.GetTouch (0);
		}

		// Input over a UI element is left to the event system, so neither tapping nor walking
		// happens.
		if (!EventSystem.current.IsPointerOverGameObject()) {
			if ((Input.touchCount > 0) || StylusTracker.IsValidTouchPhase() || VRControllerTracker.IsValidTouchPhase()) {
				// A tap counts only when a touch, stylus or controller press ends with a tap count
				// of one; any other active input falls through to walking, which moves forward one
				// unit per real second.
				if ((((Input.touchCount > 0 && (mainTouch.phase == TouchPhase.Ended) && TouchTracker.GetTapCount(mainTouch) == 1)) || 
					(StylusTracker.touchPhase == TouchPhase.Ended && StylusTracker.GetTapCount () == 1) || 
					(VRControllerTracker.touchPhase == TouchPhase.Ended && VRControllerTracker.GetTapCount () == 1))) {
					StylusTracker.Reset();
					// Selection follows the gaze, not the touch position, and is limited to the
					// ConcaveRehit and ShatterTool layers within 1000 units.
					Ray ray = new Ray(transform.position, transform.forward);
					RaycastHit hit;
					int mask1 = LayerMask.GetMask("ConcaveRehit");
					int mask2 = LayerMask.GetMask("ShatterTool");
					int mask = mask1 | mask2;
					if (Physics.Raycast(ray, out hit, 1000f, mask)) {
						// A hit on the current target only resends OnTouch; otherwise the old
						// target is deselected and the new one is selected and touched.
						if (FindHitTargetTransform(hit.collider.transform) == target) {
							target.gameObject.SendMessage("OnTouch", null, SendMessageOptions.DontRequireReceiver);
						} else {
							if (target) {
								target.gameObject.SendMessage("OnDeselected", null, SendMessageOptions.DontRequireReceiver);
							}
							target = FindHitTargetTransform(hit.collider.transform);
							target.gameObject.SendMessage("OnSelected", null, SendMessageOptions.DontRequireReceiver);
							target.gameObject.SendMessage("OnTouch", null, SendMessageOptions.DontRequireReceiver);
						}
					}

				} else if (!isDragging && !EventSystem.current.IsPointerOverGameObject()) {
					//apply walking
					transform.Translate(realDeltaTime * Vector3.forward, Space.Self);
				}
			}
		}

		// Drag runs after selection, so a tap in this frame has already updated target.
		Drag ();

		StraightEye3D ();
		StrafeCamera ();

		Ray gazeRay = new Ray(transform.position, transform.forward);
		RaycastHit gazeHit = new RaycastHit();
		if (Physics.Raycast(gazeRay, out gazeHit, 1000f)) {
			GameObject gazedAtObject = gazeHit.collider.gameObject;
			reticle.OnGazeStart(Camera.main, gazedAtObject, gazeHit.point, false);
		} else {
			reticle.OnGazeExit(Camera.main, null);
		}
	}

	/// <summary>
	/// Starts a drag when a touch begins or moves, or a stylus or controller press begins or is
	/// held, and the gaze hits the target or a TouchAnimSegment that has a Rigidbody or
	/// PrepRigidbody and a selected TouchAnim group.
	/// </summary>
	public void Drag() {
		if (isDragging) {
			return;
		}
		if ((Input.touchCount > 0 && (mainTouch.phase == TouchPhase.Began || mainTouch.phase == TouchPhase.Moved)) ||
			(StylusTracker.IsValidTouchPhase() && StylusTracker.touchPhase == TouchPhase.Began) ||
			(Input.GetMouseButtonDown(0) && StylusTracker.touchPhase == TouchPhase.Moved) ||
			(VRControllerTracker.IsValidTouchPhase() && VRControllerTracker.touchPhase == TouchPhase.Began) ||
			(VRControllerTracker.GetMainTriggerDown() && VRControllerTracker.touchPhase == TouchPhase.Moved) 
		) {
			RaycastHit hit;
			int mask1 = LayerMask.GetMask("ConcaveRehit");
			int mask2 = LayerMask.GetMask("ShatterTool");
			int mask = mask1 | mask2;
			// Drag reach is 100 units, shorter than the 1000-unit selection ray, so distant
			// objects can be selected but not dragged.
			if (Physics.Raycast(new Ray(transform.position, transform.forward), out hit, 100, mask)) {
				Transform hitTrans = FindHitTargetTransform(hit.collider.transform, hit, out hit);

				if (target == hitTrans || hitTrans.GetComponent<TouchAnimSegment>()) {
					print ("hitrigiddrag: " + hitTrans.gameObject);
					if  ((hitTrans.GetComponent<Rigidbody>() || hitTrans.GetComponent<PrepRigidbody>()) ) {
						bool isTouchAnimGroupSelected = false;
						TouchAnim hitTouchAnim = hitTrans.GetComponent<TouchAnim>();
						TouchAnimSegment hitTouchAnimSegment = hitTrans.GetComponent<TouchAnimSegment>();
						if ((hitTouchAnim && hitTouchAnim.GetSelected()) || (hitTouchAnimSegment && hitTouchAnimSegment.GetSelected())) {
							isTouchAnimGroupSelected = true;
						}
					
						if (isTouchAnimGroupSelected) {
							Disassemble hitDisassemble = hitTrans.GetComponent<Disassemble>();
							Rigidbody connectedBody;
							//hitDisassemble is constrained, redirect hit to another object
							if (hitDisassemble && !hitDisassemble.StartDrag(hit.point)) {
								if (hitDisassemble.redirectDrag) {
									hitDisassemble = hitDisassemble.redirectDrag;
									hitDisassemble.GetComponent<TouchAnim>().highlightOnSelect = false;
									hitDisassemble.SendMessage("OnSelected", null, SendMessageOptions.DontRequireReceiver);
									if (!hitDisassemble.StartDrag (hit.point)) {
										//disassemble object can't be dragged too
										return;
									} else {
										//disassemble object redirected to can be dragged
										connectedBody = hitDisassemble.GetComponent<Rigidbody>();
									}
								} else {
									//disassemble object has no redirect object, cannot be dragged, prevent further drag calculation
									return;
								}
							} else if (hit.collider is CharacterController) {
								// A CharacterController hit uses the Rigidbody on the collider's
								// own object rather than on the resolved owner.
								connectedBody = hit.collider.gameObject.GetComponent<Rigidbody>();
							} else {
								connectedBody = hitTrans.GetComponent<Rigidbody>();
							}

							if (!springJoint) {
								GameObject go = new GameObject("Rigidbody dragger");
								Rigidbody body = go.AddComponent<Rigidbody>();
								springJoint = go.AddComponent<SpringJoint>();
								body.isKinematic = true;
							}

							springJoint.transform.position = hit.point;
							springJoint.anchor = Vector3.zero;

							springJoint.spring = spring;
							springJoint.damper = damper;
							springJoint.maxDistance = dragDistance;

							// A constrained Disassemble gets no body here; DragObject attaches one
							// once its state reaches Disassembled.
							if (!hitDisassemble || !hitDisassemble.HasConstraints ()) {
								springJoint.connectedBody = connectedBody;
							}

							// Only one drag coroutine runs per hold; Drag returns at once until it
							// ends.
							if (!isDragging) {
								isDragging = true;
								StartCoroutine (DragObject (hitDisassemble, hit.distance));
							}
						}
					}

				}
			}
		}
	}

	/// <summary>
	/// Runs one drag, yielding once per frame. The joint stays at the original hit distance along
	/// the current gaze ray, so turning the head swings the object on a sphere of that radius. Drag
	/// values are raised while held and restored at the end; with no body attached at start, the
	/// saved values are 0 until one is attached.
	/// </summary>
	public IEnumerator DragObject(Disassemble disassemble, float distance)  {
		float oldDrag = 0.0f;
		float oldAngularDrag = 0.0f;
		if (springJoint.connectedBody) {
			oldDrag = springJoint.connectedBody.drag;
			oldAngularDrag = springJoint.connectedBody.angularDrag;
			springJoint.connectedBody.drag = drag;
			springJoint.connectedBody.angularDrag = angularDrag;
		}

		while (ContinueDrag()) {
			Ray ray = new Ray(transform.position, transform.forward);
			springJoint.transform.position = ray.GetPoint(distance);

			if (disassemble) {
				disassemble.DoDrag(springJoint.transform.position);
				if (disassemble.constrainDirection != Vector3.zero || disassemble.rotationDirection != Vector3.zero) {
					if (disassemble.GetDisassembleState () == DisassembleState.InProgress) {
						//leave dragging unattached to Rigidbody if was attached
						isProgressDrag = true;
					} else if (disassemble.GetDisassembleState () == DisassembleState.Disassembled) {
						//attach dragging to Rigidbody if was not attached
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

			yield return 0;
		}

		// Clearing isDragging here lets Drag start a new hold.
		isDragging = false;
		isProgressDrag = false;

		if (disassemble) {
			disassemble.StopDrag();
		}

		// We are done. Reset the original values
		if (springJoint.connectedBody) {
			springJoint.connectedBody.drag = oldDrag;
			springJoint.connectedBody.angularDrag = oldAngularDrag;
			springJoint.connectedBody = null;
		}
	}

	public bool ContinueDrag() {
		return ((Input.touchCount != 0) || StylusTracker.IsValidTouchPhase() || VRControllerTracker.IsValidTouchPhase());
	}

	/// <summary>
	/// Main camera renders the right half and the secondary camera the left half, posed as a copy
	/// of the main camera swung leftRightSeparation degrees about this transform's up axis around a
	/// point cameraPivotDistance ahead.
	/// </summary>
	public void StraightEye3D() {
		Camera.main.rect = new Rect(0.5f, 0.0f, 0.5f, 1.0f);
		secondaryCamera.transform.position = Camera.main.transform.position;
		secondaryCamera.transform.rotation = Camera.main.transform.rotation;

		secondaryCamera.transform.RotateAround(transform.position + cameraPivotDistance * transform.forward, transform.up, leftRightSeparation);

		secondaryCamera.rect = new Rect(0, 0, 0.5f, 1.0f);
		secondaryCamera.enabled = true;
	}

	void StrafeCamera() {
		Vector3 direction = Vector2.zero;

		// Right-mouse look works only with no finger down: yaw about world up, pitch about local
		// right, cursor hidden while held.
		if ((Input.touchCount == 0) && Input.GetMouseButton(1)) {
			float MouseX = Input.GetAxis("Mouse X") * 10;
			float MouseY = Input.GetAxis("Mouse Y") * 10;

			transform.Rotate(Vector3.up, MouseX, Space.World);
			transform.Rotate(Vector3.right, -MouseY);

			Cursor.visible = false;
		} else {
			Cursor.visible = true;
		}

		float aspectX = Input.GetAxis ("Horizontal");
		float aspectZ = Input.GetAxis ("Vertical");

		direction += new Vector3(aspectX, 0, aspectZ);
		if (Input.GetKey(KeyCode.W))
		{
			direction += new Vector3(0, 0, 1);
		}
			
		if (Input.GetKey(KeyCode.A))
		{
			direction += new Vector3(-1, 0);
		}
		if (Input.GetKey(KeyCode.S))
		{
			direction += new Vector3(0, 0, -1);
		}
		if (Input.GetKey(KeyCode.D))
		{
			direction += new Vector3(1, 0);
		}

		if (Input.GetKey(KeyCode.Q))
		{
			direction += new Vector3(0, -1);
		}

		if (Input.GetKey(KeyCode.E))
		{
			direction += new Vector3(0, 1);
		}

		// Summed local direction scaled by 2/8 = 0.25 units per frame per unit of input, then
		// turned into world space.
		Vector3 mouseTranslation = transform.TransformDirection(2f * direction / 8f);

		Vector3 drift = transform.position + mouseTranslation;

		// Keeps the position within distanceMax of the world origin by turning an overshoot into a
		// step back toward it; with distanceMax 100 and drift magnitude 100.25 the translation is
		// −0.25 along drift's direction.
		if (drift.magnitude > distanceMax) {
			mouseTranslation = (distanceMax - drift.magnitude) * drift.normalized;
		}

		transform.Translate(mouseTranslation, Space.World);
	}
}
