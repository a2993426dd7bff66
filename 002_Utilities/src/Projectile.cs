/*
 * A launched rigid body. The launcher sends OnSetProjectileLauncher first and then OnLaunch.
 * OnLaunch sets a local-space velocity, plus thrust and torque through a ConstantForce, each with
 * optional random jitter. It turns the colliders into triggers until armTime has passed, and
 * schedules the removal of the force and of the object. After launch, a solid hit on something
 * outside itself and its launcher takes apart each Disassemble it touches, sends OnBomb and leaves
 * the smoke behind. Update can steer the projectile toward homingTarget.
 */
using UnityEngine;

[AddComponentMenu("Objects/Projectile")]
public class Projectile : MonoBehaviour {
	public Vector3 thrust;
	public Vector3 velocity;
	public Vector3 randomVelocity;
	public Vector3 randomForce;
	public float dieTime = 5.0f;
	public Vector3 spin;
	public Vector3 randomSpin;
	public bool explodeOnCollision = true;
	public ParticleSystem[] smokeEmitters;
	public float armTime;
	public float forceDuration;
	public GameObject homingTarget;
	public float slewRate;

	private bool isLaunched;
	private float launchTime;
	private GameObject projectileLauncher;

	void Start() {
	}

	void Update() {
		// The turn is capped at slewRate degrees per frame, so the turn speed depends on frame
		// rate: slewRate 2 at 60 fps allows up to 120 degrees per second.
		if (homingTarget) {
			transform.localRotation = Quaternion.RotateTowards(transform.localRotation,
				Quaternion.LookRotation(homingTarget.transform.position-transform.localPosition), slewRate);
		}
	}

	/// <summary>
	/// Kept so that hits on the launcher's own hierarchy are ignored.
	/// </summary>
	public void OnSetProjectileLauncher(GameObject launcher) {
		projectileLauncher = launcher;
	}

	public void OnCollisionEnter(Collision collision) {
		// Nothing happens before launch, and hits on trigger colliders or on this projectile's own
		// children are ignored.
		if (isLaunched && explodeOnCollision && !collision.collider.isTrigger
		&& !collision.transform.IsChildOf(transform)) {
			// Touching any part of the launcher is ignored, so the projectile does not go off at
			// the muzzle.
			if (projectileLauncher && collision.transform.IsChildOf(projectileLauncher.transform))
				return;
			// Each contact is checked, so one impact can take apart several objects; objects
			// already disassembled are skipped.
			foreach (ContactPoint contact in collision.contacts) {
				Disassemble dis = contact.otherCollider.gameObject.GetComponentInParent<Disassemble>();
				if (dis && !dis.GetDisassembled()) {
						dis.OnDisassemble();
						dis.OnDisassemble();
				}
			}
			// Sent to this object's own components; none is required to handle it.
			SendMessage("OnBomb", SendMessageOptions.DontRequireReceiver);

			foreach (ParticleSystem pe in smokeEmitters) {
				pe.Stop();
				// Detached so the smoke outlives the projectile and is removed 5 seconds later.
				pe.gameObject.transform.parent = null;
				Destroy(pe.gameObject, 5);
			}
		}
	}

	public void OnLaunch() {
		isLaunched = true;
		launchTime = Time.time;
		Vector3 vel = velocity;
		// Each axis gets uniform jitter in [-r, r]; velocity (0,0,10) with randomVelocity (0,2,0)
		// gives a y between -2 and 2.
		if (randomVelocity != Vector3.zero) {
			vel += new Vector3 (Random.Range (-randomVelocity.x, randomVelocity.x),
				Random.Range (-randomVelocity.y, randomVelocity.y),
				Random.Range (-randomVelocity.z, randomVelocity.z));
		}
		// vel is in local axes; TransformVector turns it into world space, with the object's scale
		// included.
		GetComponent<Rigidbody>().velocity = transform.TransformVector(vel);

		ConstantForce cons = GetComponent<ConstantForce>();
		if (!cons)
			cons = gameObject.AddComponent<ConstantForce>();
		cons.relativeForce = thrust;
		if (randomForce != Vector3.zero) {
			cons.relativeForce += new Vector3 (Random.Range (-randomForce.x, randomForce.x),
				Random.Range (-randomForce.y, randomForce.y),
				Random.Range (-randomForce.z, randomForce.z));
		}
		cons.relativeTorque = spin;
		if (randomSpin != Vector3.zero) {
			cons.relativeTorque += new Vector3 (Random.Range (-randomSpin.x, randomSpin.x),
				Random.Range (-randomSpin.y, randomSpin.y),
				Random.Range (-randomSpin.z, randomSpin.z));
		}
		
		// The colliders stay triggers until Arm runs armTime seconds later, so the projectile can
		// clear the launcher first.
		Disarm();
		Invoke ("Arm", armTime);
		// A forceDuration of zero or less keeps the thrust and spin for the projectile's whole
		// life.
		if (forceDuration > 0.0f) {
			Destroy(cons, forceDuration);
		}
		// A dieTime of zero or less means no timed destruction.
		if (dieTime > 0.0f) {
			Destroy(gameObject, dieTime);
		}
	}

	void Arm() {
		foreach (Collider coll in GetComponentsInChildren<Collider>()) {
			coll.isTrigger = false;
		}
	}
	
	void Disarm() {
		foreach (Collider coll in GetComponentsInChildren<Collider>()) {
			coll.isTrigger = true;
		}
	}
}
