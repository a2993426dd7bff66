// Stand-in for the engine's Vector3: a 3D point or direction (left-handed, Y up, Z forward) with the engine's operators and helpers.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector3 : IEquatable<Vector3> {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) {
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		public static Vector3 zero {
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 one {
			get { return new Vector3(1f, 1f, 1f); }
		}

		public static Vector3 up {
			get { return new Vector3(0f, 1f, 0f); }
		}

		public static Vector3 down {
			get { return new Vector3(0f, -1f, 0f); }
		}

		public static Vector3 right {
			get { return new Vector3(1f, 0f, 0f); }
		}

		public static Vector3 left {
			get { return new Vector3(-1f, 0f, 0f); }
		}

		public static Vector3 forward {
			get { return new Vector3(0f, 0f, 1f); }
		}

		public static Vector3 back {
			get { return new Vector3(0f, 0f, -1f); }
		}

		public float sqrMagnitude {
			get { return x * x + y * y + z * z; }
		}

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		// A vector shorter than 1e-5 normalizes to zero.
		public Vector3 normalized {
			get { return Normalize(this); }
		}

		public static Vector3 Normalize(Vector3 value) {
			float mag = value.magnitude;
			if (mag > 1e-5f) {
				return value / mag;
			}
			return zero;
		}

		public void Normalize() {
			this = Normalize(this);
		}

		public static float Dot(Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance(Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}

		// The angle between the two directions in degrees, 0..180; 0 when either is zero.
		public static float Angle(Vector3 from, Vector3 to) {
			double denom = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
			if (denom < 1e-15) {
				return 0f;
			}
			double cos = Math.Clamp(Dot(from, to) / denom, -1.0, 1.0);
			return (float)(Math.Acos(cos) * 180.0 / Math.PI);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		// t is clamped to 0..1.
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp(t, 0f, 1f);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 d = target - current;
			float mag = d.magnitude;
			if (mag <= maxDistanceDelta || mag == 0f) {
				return target;
			}
			return current + d / mag * maxDistanceDelta;
		}

		public static Vector3 Project(Vector3 vector, Vector3 onNormal) {
			float sqr = onNormal.sqrMagnitude;
			if (sqr < Mathf.Epsilon) {
				return zero;
			}
			return onNormal * (Dot(vector, onNormal) / sqr);
		}

		public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) {
			return vector - Project(vector, planeNormal);
		}

		// Turns a towards b as directions, by the fraction t (clamped to 0..1) of the angle between
		// them, while the length goes linearly from a's to b's.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp(t, 0f, 1f);
			float magA = a.magnitude;
			float magB = b.magnitude;
			if (magA < 1e-5f || magB < 1e-5f) {
				return Lerp(a, b, t);
			}
			Vector3 dirA = a / magA;
			Vector3 dirB = b / magB;
			float angle = Angle(dirA, dirB);
			if (angle < 1e-3f) {
				return Lerp(a, b, t);
			}
			Vector3 axis = Cross(dirA, dirB);
			if (axis.sqrMagnitude < 1e-12f) {
				// Opposite directions: any axis square to a will do.
				axis = Cross(dirA, Math.Abs(dirA.x) < 0.9f ? right : up);
			}
			Vector3 dir = Quaternion.AngleAxis(angle * t, axis) * dirA;
			return dir * (magA + (magB - magA) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a) {
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator /(Vector3 a, float d) {
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		// Equal when the difference's squared length is under 1e-10.
		public static bool operator ==(Vector3 a, Vector3 b) {
			return (a - b).sqrMagnitude < 1e-10f;
		}

		public static bool operator !=(Vector3 a, Vector3 b) {
			return !(a == b);
		}

		public bool Equals(Vector3 other) {
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
		}

		public override bool Equals(object other) {
			return other is Vector3 && Equals((Vector3)other);
		}

		public override int GetHashCode() {
			return HashCode.Combine(x, y, z);
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}
