using UnityEngine;

/// <summary>
/// A wheel that keeps turning. Whatever turns it (a drag of its Disassemble, a linked part) sets
/// its speed; once nothing turns it any more it goes on turning about the same axis and slows down
/// by drag until it stops. A Brake raises drag.
/// </summary>
[AddComponentMenu("Objects/Momentum")]
public class Momentum : MonoBehaviour {

	// Slow down in degrees per second, each second
	public float drag = 100f;

	private Disassemble dis;
	private Quaternion lastRotation;
	// Degrees per second about axis, in local space
	private float speed;
	private Vector3 axis = Vector3.right;

	protected void Start() {
		dis = GetComponent<Disassemble>();
		lastRotation = transform.localRotation;
	}

	/// <summary>
	/// Runs after every Update, so a turn made this frame by a drag or a linked part is seen here.
	/// </summary>
	protected void LateUpdate() {
		// A wheel that has come off no longer turns by itself.
		if(dis && dis.GetDisassembled()) {
			speed = 0f;
			lastRotation = transform.localRotation;
			return;
		}
		float dt = Time.deltaTime;
		if(dt <= 0f)
			return;
		Quaternion current = transform.localRotation;
		bool held = dis && dis.IsDragging();
		if(held || current != lastRotation) {
			// Turned from outside: the turn since the last frame gives the speed. A held wheel that
			// does not move gets speed 0, so letting go of it leaves it still.
			float angle;
			Vector3 turnAxis;
			(Quaternion.Inverse(lastRotation) * current).ToAngleAxis(out angle, out turnAxis);
			if(angle > 180f)
				angle -= 360f;
			speed = angle / dt;
			if(angle != 0f)
				axis = turnAxis;
		}
		else if(speed != 0f) {
			transform.localRotation = current * Quaternion.AngleAxis(speed * dt, axis);
			// Slows toward 0 without turning back.
			float slow = drag * dt;
			if(Mathf.Abs(speed) <= slow)
				speed = 0f;
			else
				speed -= Mathf.Sign(speed) * slow;
		}
		lastRotation = transform.localRotation;
	}
}
