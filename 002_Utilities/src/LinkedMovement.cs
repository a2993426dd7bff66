/*
 * Moves, rotates or scales this object in step with a value that other objects send by message,
 * and linkedMovementMode decides which messages count. Every handler leads into DoLinkedMovement.
 * It keeps the last input in prevangle and adds each change to deltaangle. Once that sum passes
 * rotateThreshold, it turns the sum into motion along the direction vectors. In the absolute modes
 * with a positive rate, the input only sets targetangle, and Update walks toward it a bounded step
 * per frame. An optional Disassemble component can suppress motion and is given each moved or
 * rotated amount, which is then forwarded to listeners.
 */
using UnityEngine;

public class LinkedMovement : MonoBehaviour {

	public LinkedMovementMode linkedMovementMode;
	public Vector3 linkedTranslationDirection;
	public Vector3 linkedRotationDirection;
	public Vector3 linkedScaleDirection;
	public Transform linkedRotationParent;
	/// <summary>
	/// Receivers of OnLinkedMovement, OnLinkedRotation or OnLinkedRotationFree after each applied
	/// step; empty slots are skipped.
	/// </summary>
	public GameObject[] listeners = new GameObject[0];
	public bool moveWhenDisassembled;
	public float rotateThreshold;
	public float rotateDelay;
	public float angleOffset;
	public float absoluteRotateRate;
	public float absoluteTranslateRate;
	private bool init;
	private float prevangle;
	private float deltaangle;
	private float targetangle;
	private Disassemble dis;
	private Quaternion initialOrientation;
	private Vector3 initialPosition;

	protected void Start ()
	{
		dis = GetComponent<Disassemble>();
		initialOrientation = transform.localRotation;
		initialPosition = transform.localPosition;
	}

	public void Update ()
	{
		if ((linkedMovementMode == LinkedMovementMode.AbsoluteRotation && absoluteRotateRate > 0f) ||
		    (linkedMovementMode == LinkedMovementMode.AbsoluteTranslation && absoluteTranslateRate > 0f)) {
			// Calls DoLinkedMovement each frame until prevangle reaches targetangle; with
			// prevangle 0, target 90, rate 45 and a 0.1 s frame, the step goes to 4.5.
			if(prevangle!=targetangle) {
				DoLinkedMovement(targetangle);
			}
		}
	}

	public void OnLinkedRotation (float angle)
	{
		if (linkedMovementMode == LinkedMovementMode.General ||
		    linkedMovementMode == LinkedMovementMode.AbsoluteRotation) {
			DoLinkedMovement(angle);
		}
	}

	public void OnLinkedRotationFree (Quaternion angle)
	{
		if (linkedMovementMode==LinkedMovementMode.FreeRotation) {
			float angl;Vector3 axis;
			// Translation and scale follow the decomposed angle, while rotation is set directly
			// about the incoming axis, scaled by the length of linkedRotationDirection.
			angle.ToAngleAxis(out angl, out axis);
			if (linkedTranslationDirection != Vector3.zero || linkedScaleDirection != Vector3.zero) {
				DoLinkedMovement(angl);
			}
			if(linkedRotationDirection!=Vector3.zero) {
				angl*=linkedRotationDirection.magnitude;
				transform.localRotation = Quaternion.AngleAxis(angl, axis);
			}
			foreach (GameObject gol in listeners) {
				if (gol) {
					gol.SendMessage("OnLinkedRotationFree",angle,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public void OnLinkedMovement (float deltadist)
	{
		if (linkedMovementMode==LinkedMovementMode.Translation ||
		    linkedMovementMode == LinkedMovementMode.AbsoluteTranslation)
		{
			DoLinkedMovement(deltadist);
		}
	}

	public void SetPrevAngle (float angle)
	{
		prevangle = angle;
	}
	public void SetTargetAngle (float tangle)
	{
		targetangle = tangle;
	}

	private void DoLinkedMovement (float angle)
	{
		if (dis&&(dis.GetDisassembleState()==DisassembleState.Disassembled)&&!moveWhenDisassembled) {
			return;
		}
		// Inputs whose size is under a positive angleOffset are ignored, giving a dead zone around
		// zero.
		if(angleOffset>0f&&Mathf.Abs(angle)<angleOffset) {
			return;
		}

		if (linkedMovementMode == LinkedMovementMode.AbsoluteRotation && absoluteRotateRate>0f) {
			targetangle=angle;
			angle = Mathf.MoveTowardsAngle(prevangle, targetangle, absoluteRotateRate*Time.deltaTime);
		}

		if (linkedMovementMode == LinkedMovementMode.AbsoluteTranslation && absoluteTranslateRate>0f) {
			targetangle=angle;
			angle = Mathf.MoveTowards(prevangle, targetangle, absoluteTranslateRate*Time.deltaTime);
		}

		// The first accepted input only becomes the baseline, so nothing moves until a second,
		// different value arrives.
		if (!init) {
			prevangle = angle;
			init = true;
		}
		else if (prevangle != angle) {
			// With rotateThreshold 2 and inputs 0, 1, 2, 3, the sums 1 and 2 are held and the sum
			// 3 is applied at once.
			deltaangle += angle - prevangle;
			Vector3 deltaTranslate = deltaangle * linkedTranslationDirection;
			Vector3 deltaRotate = deltaangle * linkedRotationDirection;
			Vector3 deltaScale = deltaangle * linkedScaleDirection;

			// A nonzero rotateDelay holds all motion until the sum exceeds it, applies that sum
			// once and is then cleared, so later steps take the threshold path.
			if (Mathf.Abs(rotateDelay)>0f && (Mathf.Abs(deltaangle)>rotateDelay)) {
				transform.Translate(deltaTranslate);
				// The angle is the length of deltaRotate signed by deltaangle: direction (0,2,0)
				// and a sum of -3 rotate by -6 degrees about that axis.
				transform.localRotation *= Quaternion.AngleAxis(Mathf.Sign(deltaangle)*deltaRotate.magnitude, linkedRotationDirection);
				transform.localScale += deltaScale;
				
				deltaangle = 0f;
				rotateDelay = 0f;
			}
			else if (Mathf.Abs(deltaangle) > rotateThreshold) {
			
				if (linkedTranslationDirection != Vector3.zero) {
					if (linkedMovementMode == LinkedMovementMode.AbsoluteTranslation) {
						// Position is set from the start pose plus the current value along the
						// initially oriented direction, so it tracks the value rather than
						// accumulating.
						transform.localPosition = initialPosition + angle*(initialOrientation*linkedTranslationDirection);
						if (dis) {
							dis.SetDistanceMoved(angle*linkedTranslationDirection.magnitude);
							foreach (GameObject gol in listeners) {
								if (gol) {
									gol.SendMessage("OnLinkedMovement",dis.GetDistanceMoved(),SendMessageOptions.DontRequireReceiver);
								}
							}
						}
					}
					else {
						// The offset is converted out of local space, including the object's
						// scale, and applied in world space.
						transform.Translate(transform.TransformVector(deltaTranslate), Space.World);
						if (dis) {
							dis.AddDistanceMoved(Mathf.Sign(deltaangle)*deltaTranslate.magnitude);
							foreach (GameObject gol in listeners) {
								if (gol) {
									gol.SendMessage("OnLinkedMovement",dis.GetDistanceMoved(),SendMessageOptions.DontRequireReceiver);
								}
							}
						}
					}
				}
			
				if (linkedRotationDirection != Vector3.zero) {
					if (linkedRotationParent) {
						transform.RotateAround(linkedRotationParent.transform.position, linkedRotationParent.transform.TransformDirection(linkedRotationDirection), Mathf.Sign(deltaangle)*deltaRotate.magnitude);
					}
					else {
						if (linkedMovementMode == LinkedMovementMode.AbsoluteRotation) {
							transform.localRotation = initialOrientation*Quaternion.AngleAxis(angle*linkedRotationDirection.magnitude, linkedRotationDirection);
							if (dis) {
								dis.SetDistanceRotated(angle*linkedRotationDirection.magnitude);
								foreach (GameObject gol in listeners) {
									if (gol) {
										gol.SendMessage("OnLinkedRotation",dis.GetDistanceRotated(),SendMessageOptions.DontRequireReceiver);
									}
								}
							}
						}
						else {
							transform.localRotation *= Quaternion.AngleAxis(Mathf.Sign(deltaangle)*deltaRotate.magnitude, linkedRotationDirection);
							if (dis) {
								dis.AddDistanceRotated(Mathf.Sign(deltaangle)*deltaRotate.magnitude);
								foreach (GameObject gol in listeners) {
									if (gol) {
										gol.SendMessage("OnLinkedRotation",dis.GetDistanceRotated(),SendMessageOptions.DontRequireReceiver);
									}
								}
							}
						}
					}
				}

				if (linkedScaleDirection != Vector3.zero) {
					transform.localScale += deltaScale;
				}

				deltaangle = 0f;
			}
			// prevangle advances even when nothing was applied, so the pending change lives only
			// in deltaangle.
			prevangle = angle;
		}
	}

	protected void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawRay(transform.position, 5*transform.TransformDirection(linkedRotationDirection).normalized);
	}

}
