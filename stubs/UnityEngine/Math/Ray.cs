// Stand-in for the engine's Ray: an origin and a unit direction.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Ray : IEquatable<Ray> {
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		// The direction is stored normalized.
		public Ray(Vector3 origin, Vector3 direction) {
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin {
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector3 direction {
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}

		public Vector3 GetPoint(float distance) {
			return m_Origin + m_Direction * distance;
		}

		public bool Equals(Ray other) {
			return m_Origin.Equals(other.m_Origin) && m_Direction.Equals(other.m_Direction);
		}

		public override bool Equals(object other) {
			return other is Ray && Equals((Ray)other);
		}

		public override int GetHashCode() {
			return HashCode.Combine(m_Origin, m_Direction);
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
		}
	}
}
