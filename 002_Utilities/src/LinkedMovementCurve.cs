/*
 * Places this object at an offset from the pose captured in Start, where the offset is curve(input
 * / scaleX) * scaleY times each direction vector, so each call sets the pose outright from the
 * current input. With the default curve, scaleX 2, scaleY 10 and translation (1,0,0), an input of
 * 1 evaluates at 0.5 to 0.5 and puts the object 5 units along x. Once OnLinkedDisassemble reports
 * Disassembled, canOn stays false and later inputs are ignored.
 */
using UnityEngine;

public class LinkedMovementCurve : MonoBehaviour {

	public LinkedMovementMode linkedMovementMode;
	public AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	public Vector3 linkedTranslationDirection;
	public Vector3 linkedRotationDirection;
	public Vector3 linkedScaleDirection;
	public float scaleX = 1f;
	public float scaleY = 1f;

	private Disassemble dis;
	private Vector3 oriPosition;
	private Quaternion oriRotation;
	private Vector3 oriScale;
	private bool canOn = true;

	protected void Start ()
	{
		// Clamped wrap modes hold the end values, so inputs beyond the curve's keys leave the pose
		// at its extreme.
		curve.preWrapMode = WrapMode.ClampForever;
		curve.postWrapMode = WrapMode.ClampForever;
		dis = GetComponent<Disassemble>();
		oriPosition = transform.localPosition;
		oriRotation = transform.localRotation;
		oriScale = transform.localScale;
	}

	public void OnLinkedRotation (float angle)
	{
		if (!enabled) {
			return;
		}
		if (linkedMovementMode == LinkedMovementMode.General)
		{
			DoLinkedMovement(angle);
		}
	}

	public void OnLinkedMovement (float dist)
	{
		if (!enabled) {
			return;
		}
		if (linkedMovementMode == LinkedMovementMode.Translation)
		{
			DoLinkedMovement(dist);
		}
	}

	private void DoLinkedMovement(float offset) {
		if (dis&&(dis.GetDisassembleState()==DisassembleState.Disassembled)) {
			return;
		}
		if (!canOn) {
			return;
		}

		Vector3 deltaTranslate = curve.Evaluate(offset/scaleX)*scaleY * linkedTranslationDirection;
		Vector3 deltaRotate = curve.Evaluate(offset/scaleX)*scaleY * linkedRotationDirection;
		Vector3 deltaScale = curve.Evaluate(offset/scaleX)*scaleY * linkedScaleDirection;


		if (linkedTranslationDirection != Vector3.zero) {
			transform.localPosition = oriPosition+deltaTranslate;
			if (dis) {
				// The dot product with the direction supplies the sign, giving Disassemble a
				// signed distance.
				dis.SetDistanceMoved(deltaTranslate.magnitude * Mathf.Sign(Vector3.Dot(deltaTranslate, linkedTranslationDirection)));
			}
		}

		if (linkedRotationDirection != Vector3.zero) {
			// Rotation takes its sign from the curve value itself.
			transform.localRotation = oriRotation * Quaternion.AngleAxis(Mathf.Sign(curve.Evaluate(offset/scaleX))*deltaRotate.magnitude, linkedRotationDirection);
			if (dis) {
				dis.SetDistanceRotated(Mathf.Sign(curve.Evaluate(offset/scaleX))*deltaRotate.magnitude);
			}
		}

		if (linkedScaleDirection != Vector3.zero) {
			transform.localScale = oriScale+deltaScale;
		}

	}

	public void OnLinkedDisassemble (DisassembleState distate)
	{
		if (distate == DisassembleState.Disassembled) {
			canOn = false;
		}
	}

	protected void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawRay(transform.position, 5*transform.TransformDirection(linkedRotationDirection).normalized);
	}

}
