// Stand-in for the engine's colliders (Collider, BoxCollider, SphereCollider, MeshCollider, CharacterController): shapes reduced to world bounds for the queries.
using System;

namespace UnityEngine {
	public class Collider : Component {
		bool enabledValue = true;
		bool isTriggerValue;

		public bool enabled {
			get { return enabledValue; }
			set { enabledValue = value; }
		}

		public bool isTrigger {
			get { return isTriggerValue; }
			set { isTriggerValue = value; }
		}

		/// <summary>The rigidbody on this object or the nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody {
			get { return GetComponentInParent<Rigidbody>(); }
		}

		/// <summary>World axis-aligned bounds; a plain collider is a unit box at its transform.</summary>
		public virtual Bounds bounds {
			get { return BoxBounds(transform, Vector3.zero, Vector3.one); }
		}

		/// <summary>A ray against this collider's bounds alone; a ray starting inside does not hit it.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			return Physics.RayBounds(this, ray, maxDistance, out hitInfo);
		}

		/// <summary>The box center +- size/2 in the transform's space, axis aligned around its eight world corners.</summary>
		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size) {
			Vector3 half = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center - half), Vector3.zero);
			for (int i = 1; i < 8; i++) {
				Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
				b.Encapsulate(t.TransformPoint(center + corner));
			}
			return b;
		}
	}

	/// <summary>Not called by the game: for the host's scenes.</summary>
	public class BoxCollider : Collider {
		Vector3 centerValue = Vector3.zero;
		Vector3 sizeValue = Vector3.one;

		public Vector3 center {
			get { return centerValue; }
			set { centerValue = value; }
		}

		public Vector3 size {
			get { return sizeValue; }
			set { sizeValue = value; }
		}

		public override Bounds bounds {
			get { return BoxBounds(transform, centerValue, sizeValue); }
		}
	}

	/// <summary>Not called by the game: for the host's scenes.</summary>
	public class SphereCollider : Collider {
		Vector3 centerValue = Vector3.zero;
		float radiusValue = 0.5f;

		public Vector3 center {
			get { return centerValue; }
			set { centerValue = value; }
		}

		public float radius {
			get { return radiusValue; }
			set { radiusValue = value; }
		}

		/// <summary>The sphere scaled by the largest axis of the lossy scale.</summary>
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				float r = radiusValue * Mathf.Max(Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)), Mathf.Abs(s.z));
				return new Bounds(transform.TransformPoint(centerValue), Vector3.one * (2f * r));
			}
		}
	}

	public class MeshCollider : Collider {
		Mesh sharedMeshValue;
		bool convexValue;

		public Mesh sharedMesh {
			get { return sharedMeshValue; }
			set { sharedMeshValue = value; }
		}

		public bool convex {
			get { return convexValue; }
			set { convexValue = value; }
		}

		/// <summary>Around the mesh's vertices in world space; a unit box at the transform without a mesh.</summary>
		public override Bounds bounds {
			get {
				if (sharedMeshValue == null)
					return base.bounds;
				Vector3[] vertices = sharedMeshValue.vertices;
				if (vertices == null || vertices.Length == 0)
					return base.bounds;
				Transform t = transform;
				Bounds b = new Bounds(t.TransformPoint(vertices[0]), Vector3.zero);
				for (int i = 1; i < vertices.Length; i++)
					b.Encapsulate(t.TransformPoint(vertices[i]));
				return b;
			}
		}
	}

	public class CharacterController : Collider {
	}
}
