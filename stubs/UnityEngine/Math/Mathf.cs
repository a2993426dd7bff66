// Stand-in for the engine's Mathf: float math helpers with the engine's conventions (degrees, clamped Lerp, Sign(0) = 1, rounding half to even).
using System;

namespace UnityEngine {
	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Epsilon = float.Epsilon;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static float Sin(float f) {
			return (float)Math.Sin(f);
		}

		public static float Asin(float f) {
			return (float)Math.Asin(f);
		}

		public static float Sqrt(float f) {
			return (float)Math.Sqrt(f);
		}

		public static float Pow(float f, float p) {
			return (float)Math.Pow(f, p);
		}

		public static float Floor(float f) {
			return (float)Math.Floor(f);
		}

		public static int FloorToInt(float f) {
			return (int)Math.Floor(f);
		}

		// Math.Round rounds a midpoint to the even neighbour, as the engine does: 2.5 -> 2, 3.5 -> 4.
		public static float Round(float f) {
			return (float)Math.Round(f);
		}

		public static int RoundToInt(float f) {
			return (int)Math.Round(f);
		}

		public static float Sign(float f) {
			return f >= 0f ? 1f : -1f;
		}

		public static float Min(float a, float b) {
			return a < b ? a : b;
		}

		public static int Min(int a, int b) {
			return a < b ? a : b;
		}

		public static float Max(float a, float b) {
			return a > b ? a : b;
		}

		// No values gives 0.
		public static float Max(params float[] values) {
			if (values.Length == 0) {
				return 0f;
			}
			float m = values[0];
			for (int i = 1; i < values.Length; i++) {
				if (values[i] > m) {
					m = values[i];
				}
			}
			return m;
		}

		public static float Clamp(float value, float min, float max) {
			if (value < min) {
				return min;
			}
			if (value > max) {
				return max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max) {
			if (value < min) {
				return min;
			}
			if (value > max) {
				return max;
			}
			return value;
		}

		// t is clamped to 0..1.
		public static float Lerp(float a, float b, float t) {
			return a + (b - a) * Clamp(t, 0f, 1f);
		}

		public static float MoveTowards(float current, float target, float maxDelta) {
			if (Math.Abs(target - current) <= maxDelta) {
				return target;
			}
			return current + Sign(target - current) * maxDelta;
		}

		// Moves along the shorter way round; when within maxDelta it returns target as given.
		public static float MoveTowardsAngle(float current, float target, float maxDelta) {
			float delta = DeltaAngle(current, target);
			if (-maxDelta < delta && delta < maxDelta) {
				return target;
			}
			return MoveTowards(current, current + delta, maxDelta);
		}

		// The shortest signed difference from current to target, in degrees (-180..180).
		public static float DeltaAngle(float current, float target) {
			float delta = Repeat(target - current, 360f);
			if (delta > 180f) {
				delta -= 360f;
			}
			return delta;
		}

		// t wrapped into 0..length.
		public static float Repeat(float t, float length) {
			return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
		}
	}
}
