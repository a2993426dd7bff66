using UnityEngine;

/// <summary>
/// Floats this object's Rigidbody in water. While the body's center of mass is inside the bounds of
/// one of the water colliders it is pushed up against gravity, the more the deeper it is, and its
/// velocity is damped. Kinematic bodies (for example held parts) are left alone.
/// </summary>
[AddComponentMenu("Objects/Buoyancy")]
public class Buoyancy : MonoBehaviour {

	// Objects whose Collider bounds hold the water.
	public GameObject[] waterColliders = new GameObject[0];

	// Depth below the surface at which the lift equals the body's weight, so the body settles
	// there.
	private const float floatDepth = 0.1f;
	// The lift stops growing at this many times the weight, so a body deep under water rises at a
	// bounded rate.
	private const float maxLift = 2f;
	// Share of the velocity the water takes away each second.
	private const float waterDamping = 2f;

	protected void FixedUpdate() {
		// Looked up every step, since PrepRigidbody may add the body later.
		Rigidbody rigid = GetComponent<Rigidbody>();
		if(!rigid || rigid.isKinematic)
			return;
		Vector3 point = rigid.worldCenterOfMass;
		foreach(GameObject water in waterColliders) {
			if(!water)
				continue;
			Collider waterCollider = water.GetComponent<Collider>();
			if(!waterCollider || !waterCollider.bounds.Contains(point))
				continue;
			// The surface is the top of the water's bounds.
			float depth = waterCollider.bounds.max.y - point.y;
			Vector3 lift = -Physics.gravity * Mathf.Clamp(depth / floatDepth, 0f, maxLift);
			Vector3 damping = -waterDamping * rigid.velocity;
			rigid.AddForce(rigid.mass * (lift + damping));
			// One body of water at a time.
			break;
		}
	}
}
