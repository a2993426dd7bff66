// Stand-in for the engine's Physics and RaycastHit: gravity, the fixed step that moves bodies, and queries against colliders' world bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct RaycastHit {
		Collider colliderValue;
		Vector3 pointValue;
		Vector3 normalValue;
		float distanceValue;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance) {
			colliderValue = collider;
			pointValue = point;
			normalValue = normal;
			distanceValue = distance;
		}

		public Collider collider {
			get { return colliderValue; }
		}

		public Vector3 point {
			get { return pointValue; }
		}

		/// <summary>The outward normal of the bounds' face that was hit.</summary>
		public Vector3 normal {
			get { return normalValue; }
		}

		public float distance {
			get { return distanceValue; }
		}

		public Rigidbody rigidbody {
			get { return colliderValue != null ? colliderValue.attachedRigidbody : null; }
		}

		public Transform transform {
			get { return colliderValue != null ? colliderValue.transform : null; }
		}
	}

	public static class Physics {
		// Every layer but "Ignore Raycast" (layer 2): the default of the ray queries.
		const int DefaultRaycastLayers = ~(1 << 2);
		// Every layer: the default of the overlap query, as in the engine.
		const int AllLayers = ~0;

		static Vector3 gravityValue = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity {
			get { return gravityValue; }
			set { gravityValue = value; }
		}

		/// <summary>
		/// One fixed step, called by the frame loop: every live Rigidbody on an active object that is
		/// neither kinematic nor asleep gets its pending forces, gravity, ConstantForce, drag and
		/// constraints, and then moves by its velocity and angular velocity.
		/// </summary>
		internal static void Step(float dt) {
			foreach (Rigidbody body in Object.Live<Rigidbody>()) {
				if (!body)
					continue;
				if (!body.gameObject.activeInHierarchy)
					continue;
				body.Step(dt);
			}
		}

		/// <summary>The nearest hit within maxDistance; triggers are hit too.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers) {
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Candidates(layerMask)) {
				RaycastHit hit;
				if (RayBounds(c, ray, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance)) {
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		/// <summary>Every hit within maxDistance, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Candidates(layerMask)) {
				RaycastHit hit;
				if (RayBounds(c, ray, maxDistance, out hit))
					hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers) {
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		/// <summary>Every collider whose world bounds come within radius of position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) {
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Candidates(layerMask)) {
				if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
					found.Add(c);
			}
			return found.ToArray();
		}

		/// <summary>Enabled colliders on active objects whose layer is in the mask.</summary>
		static List<Collider> Candidates(int layerMask) {
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.Live<Collider>()) {
				if (!c || !c.enabled)
					continue;
				GameObject go = c.gameObject;
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				list.Add(c);
			}
			return list;
		}

		/// <summary>
		/// The ray against the collider's world bounds (slab test). A ray whose origin is inside the
		/// bounds does not hit them, as in the engine.
		/// </summary>
		internal static bool RayBounds(Collider c, Ray ray, float maxDistance, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			Bounds b = c.bounds;
			Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
			if (b.Contains(o))
				return false;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 normal = Vector3.zero;
			// Entering through the min face when moving up an axis, so that face's normal points down it.
			if (!Slab(o.x, d.x, min.x, max.x, new Vector3(d.x > 0f ? -1f : 1f, 0f, 0f), ref near, ref far, ref normal)
				|| !Slab(o.y, d.y, min.y, max.y, new Vector3(0f, d.y > 0f ? -1f : 1f, 0f), ref near, ref far, ref normal)
				|| !Slab(o.z, d.z, min.z, max.z, new Vector3(0f, 0f, d.z > 0f ? -1f : 1f), ref near, ref far, ref normal))
				return false;
			if (near < 0f || near > maxDistance)
				return false;
			hitInfo = new RaycastHit(c, o + d * near, normal, near);
			return true;
		}

		static bool Slab(float o, float d, float min, float max, Vector3 entryNormal, ref float near, ref float far, ref Vector3 normal) {
			if (d == 0f)
				return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) {
				float swap = t1;
				t1 = t2;
				t2 = swap;
			}
			if (t1 > near) {
				near = t1;
				normal = entryNormal;
			}
			if (t2 < far)
				far = t2;
			return near <= far;
		}
	}
}
