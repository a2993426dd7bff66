// Stand-in for the engine's Bounds: an axis-aligned box kept as center and extents (half the size).
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Bounds : IEquatable<Bounds> {
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size) {
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center {
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 extents {
			get { return m_Extents; }
			set { m_Extents = value; }
		}

		public Vector3 size {
			get { return m_Extents * 2f; }
		}

		public Vector3 min {
			get { return m_Center - m_Extents; }
		}

		public Vector3 max {
			get { return m_Center + m_Extents; }
		}

		// The faces count as inside.
		public bool Contains(Vector3 point) {
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		// Touching boxes intersect.
		public bool Intersects(Bounds other) {
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 olo = other.min;
			Vector3 ohi = other.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		// The point of the box nearest to point; a point inside is returned as it is.
		public Vector3 ClosestPoint(Vector3 point) {
			Vector3 lo = min;
			Vector3 hi = max;
			return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
		}

		// Grows the box to hold point.
		public void Encapsulate(Vector3 point) {
			Vector3 lo = min;
			Vector3 hi = max;
			lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
			hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
			m_Center = (lo + hi) * 0.5f;
			m_Extents = (hi - lo) * 0.5f;
		}

		// Whether the ray meets the box ahead of its origin; distance is along the ray to where it
		// enters the box, 0 when the origin is inside.
		public bool IntersectRay(Ray ray, out float distance) {
			Vector3 o = ray.origin;
			Vector3 d = ray.direction;
			Vector3 lo = min;
			Vector3 hi = max;
			double tNear = double.NegativeInfinity;
			double tFar = double.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				double oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
				double di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				double loi = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
				double hii = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
				if (di == 0.0) {
					if (oi < loi || oi > hii) {
						distance = 0f;
						return false;
					}
					continue;
				}
				double t1 = (loi - oi) / di;
				double t2 = (hii - oi) / di;
				if (t1 > t2) {
					double tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				tNear = Math.Max(tNear, t1);
				tFar = Math.Min(tFar, t2);
			}
			if (tNear > tFar || tFar < 0.0) {
				distance = 0f;
				return false;
			}
			distance = (float)Math.Max(tNear, 0.0);
			return true;
		}

		public bool Equals(Bounds other) {
			return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
		}

		public override bool Equals(object other) {
			return other is Bounds && Equals((Bounds)other);
		}

		public override int GetHashCode() {
			return HashCode.Combine(m_Center, m_Extents);
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
		}
	}
}
