/*
 * Tilts this object from its starting rotation to follow the control rod's movement relative to
 * controlParent. The movement is measured against the offset recorded at Start, and the rod is
 * treated as a crank of length rotationRadius.
 */
using UnityEngine;

[AddComponentMenu("Objects/PropellerAngle")]
public class PropellerAngle : MonoBehaviour {
	public Vector3 rotationAxis;
	public float rotationRadius;
	public Transform controlRod;
	public Transform controlParent;
	public Vector3 controlAxis;
	Vector3 controlPos;
	Quaternion oriLocalRotation;
	public bool canOn = true;

	void Start() {
		controlPos = controlRod.position - controlParent.position;
		oriLocalRotation = transform.localRotation;
	}

	void Update() {
		if (!canOn)
			return;
		Vector3 pos = controlRod.position - controlParent.position - controlPos;
		// A zero controlAxis makes p the length of the movement, so the tilt then goes in one
		// direction only.
		float p = Vector3.Dot(pos, controlAxis == Vector3.zero ? pos.normalized : controlAxis);
		// p 0.5 with rotationRadius 1 gives asin(0.5) = 30 degrees; a value of p beyond the radius
		// gives NaN, and the last rotation is kept.
		float angle = Mathf.Asin(p/rotationRadius) * Mathf.Rad2Deg;
		if (float.IsNaN(angle))
			return;
		transform.localRotation = oriLocalRotation * Quaternion.AngleAxis(angle, rotationAxis);
	}

	public void OnLinkedDisassemble(DisassembleState distate) {
		// Once disabled here, nothing in this class turns it back on.
		if (distate != DisassembleState.Assembled) {
			canOn = false;
		}
	}
}
