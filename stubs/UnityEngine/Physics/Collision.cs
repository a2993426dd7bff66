// Stand-in for the engine's Collision and ContactPoint, and the host calls that deliver collision and trigger messages (there is no collision solving).
using System;

namespace UnityEngine {
	public struct ContactPoint {
		Vector3 pointValue;
		Vector3 normalValue;
		Collider thisColliderValue;
		Collider otherColliderValue;

		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider) {
			pointValue = point;
			normalValue = normal;
			thisColliderValue = thisCollider;
			otherColliderValue = otherCollider;
		}

		public Vector3 point {
			get { return pointValue; }
		}

		public Vector3 normal {
			get { return normalValue; }
		}

		public Collider thisCollider {
			get { return thisColliderValue; }
		}

		public Collider otherCollider {
			get { return otherColliderValue; }
		}
	}

	/// <summary>What one side of a collision is told: the other side, and the contacts seen from this side.</summary>
	public class Collision {
		readonly Collider colliderValue;
		readonly Vector3 relativeVelocityValue;
		readonly ContactPoint[] contactsValue;

		internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts) {
			colliderValue = other;
			relativeVelocityValue = relativeVelocity;
			contactsValue = contacts;
		}

		public Collider collider {
			get { return colliderValue; }
		}

		public GameObject gameObject {
			get { return colliderValue != null ? colliderValue.gameObject : null; }
		}

		public Transform transform {
			get { return colliderValue != null ? colliderValue.transform : null; }
		}

		public Rigidbody rigidbody {
			get { return colliderValue != null ? colliderValue.attachedRigidbody : null; }
		}

		public Vector3 relativeVelocity {
			get { return relativeVelocityValue; }
		}

		public ContactPoint[] contacts {
			get { return contactsValue; }
		}
	}

	public static partial class Host {
		/// <summary>
		/// Delivers a collision between a and b touching at point: each side gets "OnCollisionEnter"
		/// with a Collision naming the other side, on its rigidbody's object (the collider's own
		/// object when it has no rigidbody). relativeVelocity is as a sees it (b gets it negated);
		/// the contact normal points from the other side's bounds center toward this side's
		/// (up when the centers coincide).
		/// </summary>
		public static void Collide(Collider a, Collider b, Vector3 relativeVelocity, Vector3 point) {
			Vector3 normal = a.bounds.center - b.bounds.center;
			normal = normal.sqrMagnitude > 0f ? normal.normalized : Vector3.up;
			Collision toA = new Collision(b, relativeVelocity, new ContactPoint[] { new ContactPoint(point, normal, a, b) });
			Collision toB = new Collision(a, -relativeVelocity, new ContactPoint[] { new ContactPoint(point, -normal, b, a) });
			Holder(a).SendMessage("OnCollisionEnter", toA, SendMessageOptions.DontRequireReceiver);
			Holder(b).SendMessage("OnCollisionEnter", toB, SendMessageOptions.DontRequireReceiver);
		}

		static GameObject Holder(Collider side) {
			Rigidbody body = side.attachedRigidbody;
			return body != null ? body.gameObject : side.gameObject;
		}

		/// <summary>
		/// Delivers a trigger event, phase "Enter", "Stay" or "Exit": "OnTrigger" + phase goes to
		/// the trigger's side with the other collider, and to the other side with the trigger
		/// (each on the collider's object and on its rigidbody's object when that is another one).
		/// </summary>
		public static void Trigger(Collider trigger, Collider other, string phase) {
			Deliver(trigger, "OnTrigger" + phase, other);
			Deliver(other, "OnTrigger" + phase, trigger);
		}

		static void Deliver(Collider side, string message, object argument) {
			GameObject own = side.gameObject;
			own.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = side.attachedRigidbody;
			if (body != null && body.gameObject != own)
				body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
		}
	}
}
