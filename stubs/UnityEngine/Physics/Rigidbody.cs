// Stand-in for the engine's Rigidbody and its enums: holds its values; forces change velocity by ForceMode; Physics.Step moves it.
using System;

namespace UnityEngine {
	[Flags]
	public enum RigidbodyConstraints {
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation {
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}

	public enum CollisionDetectionMode {
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2
	}

	public enum ForceMode {
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	/// <summary>
	/// A body with no shape: there is no collision solving, so the inertia tensor is taken as mass
	/// times the unit matrix (a torque changes angular velocity as a force changes velocity).
	/// </summary>
	public class Rigidbody : Component {
		// Below this mass-normalized kinetic energy for SleepSteps fixed steps in a row, a body sleeps.
		const float SleepEnergy = 0.005f;
		const int SleepSteps = 10;

		float massValue = 1f;
		float dragValue = 0f;
		float angularDragValue = 0.05f;
		bool useGravityValue = true;
		bool isKinematicValue = false;
		RigidbodyConstraints constraintsValue = RigidbodyConstraints.None;
		RigidbodyInterpolation interpolationValue = RigidbodyInterpolation.None;
		CollisionDetectionMode collisionDetectionModeValue = CollisionDetectionMode.Discrete;
		Vector3 centerOfMassValue = Vector3.zero;
		Vector3 velocityValue = Vector3.zero;
		Vector3 angularVelocityValue = Vector3.zero;

		// Force and Acceleration modes, as acceleration, applied in the next fixed step.
		Vector3 pendingAcceleration = Vector3.zero;
		Vector3 pendingAngularAcceleration = Vector3.zero;
		bool sleeping;
		int quietSteps;

		public float mass {
			get { return massValue; }
			set { massValue = value; }
		}

		public float drag {
			get { return dragValue; }
			set { dragValue = value; }
		}

		public float angularDrag {
			get { return angularDragValue; }
			set { angularDragValue = value; }
		}

		public bool useGravity {
			get { return useGravityValue; }
			set { useGravityValue = value; }
		}

		public bool isKinematic {
			get { return isKinematicValue; }
			set { isKinematicValue = value; }
		}

		public RigidbodyConstraints constraints {
			get { return constraintsValue; }
			set { constraintsValue = value; }
		}

		public bool freezeRotation {
			get { return (constraintsValue & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set {
				if (value)
					constraintsValue |= RigidbodyConstraints.FreezeRotation;
				else
					constraintsValue &= ~RigidbodyConstraints.FreezeRotation;
			}
		}

		public RigidbodyInterpolation interpolation {
			get { return interpolationValue; }
			set { interpolationValue = value; }
		}

		public CollisionDetectionMode collisionDetectionMode {
			get { return collisionDetectionModeValue; }
			set { collisionDetectionModeValue = value; }
		}

		/// <summary>In the body's local space.</summary>
		public Vector3 centerOfMass {
			get { return centerOfMassValue; }
			set { centerOfMassValue = value; }
		}

		public Vector3 worldCenterOfMass {
			get { return transform.TransformPoint(centerOfMassValue); }
		}

		public Vector3 velocity {
			get { return velocityValue; }
			set {
				velocityValue = value;
				WakeUp();
			}
		}

		/// <summary>In radians per second, world space.</summary>
		public Vector3 angularVelocity {
			get { return angularVelocityValue; }
			set {
				angularVelocityValue = value;
				WakeUp();
			}
		}

		public void ResetCenterOfMass() {
			centerOfMassValue = Vector3.zero;
		}

		public bool IsSleeping() {
			return sleeping;
		}

		public void WakeUp() {
			sleeping = false;
			quietSteps = 0;
		}

		public void MovePosition(Vector3 position) {
			transform.position = position;
		}

		public void MoveRotation(Quaternion rot) {
			transform.rotation = rot;
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			Vector3 change = ApplyMode(force, mode, ref pendingAcceleration);
			velocityValue += change;
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			AddForce(transform.TransformDirection(force), mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
			Vector3 change = ApplyMode(torque, mode, ref pendingAngularAcceleration);
			angularVelocityValue += change;
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
			AddTorque(transform.TransformDirection(torque), mode);
		}

		/// <summary>The force, plus the torque (position - worldCenterOfMass) x force, both by mode.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) {
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		/// <summary>
		/// An impulse away from the explosion: with c = worldCenterOfMass and d = |c - explosionPosition|,
		/// nothing when explosionRadius &gt; 0 and d &gt; explosionRadius; else
		/// velocity += dir * explosionForce * falloff / mass, where falloff = 1 - d / explosionRadius
		/// (1 when the radius is 0) and dir = normalized(c - (explosionPosition - up * upwardsModifier))
		/// (up when that is zero): the upwards modifier moves the push's origin down, so the push lifts.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
			Vector3 center = worldCenterOfMass;
			float distance = (center - explosionPosition).magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
				return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 dir = center - (explosionPosition - Vector3.up * upwardsModifier);
			dir = dir.sqrMagnitude > 0f ? dir.normalized : Vector3.up;
			AddForce(dir * (explosionForce * falloff), ForceMode.Impulse);
		}

		/// <summary>
		/// Force: F*dt/m and Acceleration: F*dt are kept for the next fixed step (returns zero);
		/// Impulse: F/m and VelocityChange: F are returned to apply at once. Forces on a kinematic
		/// body are ignored; a non-zero one wakes the body.
		/// </summary>
		Vector3 ApplyMode(Vector3 value, ForceMode mode, ref Vector3 pending) {
			if (isKinematicValue || value.sqrMagnitude == 0f)
				return Vector3.zero;
			WakeUp();
			switch (mode) {
			case ForceMode.Force:
				pending += value / massValue;
				return Vector3.zero;
			case ForceMode.Acceleration:
				pending += value;
				return Vector3.zero;
			case ForceMode.Impulse:
				return value / massValue;
			default:
				return value;
			}
		}

		/// <summary>One fixed step of this body: called by Physics.Step for bodies on active objects.</summary>
		internal void Step(float dt) {
			Vector3 acceleration = pendingAcceleration;
			Vector3 angularAcceleration = pendingAngularAcceleration;
			pendingAcceleration = Vector3.zero;
			pendingAngularAcceleration = Vector3.zero;
			if (isKinematicValue || sleeping)
				return;

			ConstantForce constant = GetComponent<ConstantForce>();
			if (constant != null && constant.enabled) {
				acceleration += transform.TransformDirection(constant.relativeForce) / massValue;
				angularAcceleration += transform.TransformDirection(constant.relativeTorque) / massValue;
			}
			if (useGravityValue)
				acceleration += Physics.gravity;

			Vector3 v = velocityValue + acceleration * dt;
			Vector3 w = angularVelocityValue + angularAcceleration * dt;
			v *= 1f / (1f + dragValue * dt);
			w *= 1f / (1f + angularDragValue * dt);
			v = Freeze(v, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
			w = Freeze(w, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
			velocityValue = v;
			angularVelocityValue = w;

			if (v.sqrMagnitude > 0f)
				transform.position += v * dt;
			float speed = w.magnitude;
			if (speed > 0f)
				transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * transform.rotation;

			bool busy = constant != null && constant.enabled && (constant.relativeForce.sqrMagnitude > 0f || constant.relativeTorque.sqrMagnitude > 0f);
			if (!busy && 0.5f * (v.sqrMagnitude + w.sqrMagnitude) < SleepEnergy) {
				quietSteps++;
				if (quietSteps >= SleepSteps) {
					sleeping = true;
					velocityValue = Vector3.zero;
					angularVelocityValue = Vector3.zero;
				}
			} else {
				quietSteps = 0;
			}
		}

		Vector3 Freeze(Vector3 v, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z) {
			if ((constraintsValue & x) != 0)
				v.x = 0f;
			if ((constraintsValue & y) != 0)
				v.y = 0f;
			if ((constraintsValue & z) != 0)
				v.z = 0f;
			return v;
		}
	}
}
