// Stand-in for the engine's Random: uniform random numbers from one shared generator.
using System;

namespace UnityEngine {
	public static class Random {
		private static readonly System.Random generator = new System.Random();

		// A number in 0..1, both ends included.
		private static float Value() {
			return (float)(generator.Next() / (double)(int.MaxValue - 1));
		}

		// A number between min and max, both included.
		public static float Range(float min, float max) {
			return min + (max - min) * Value();
		}

		// A point in the sphere of radius 1 around the origin.
		public static Vector3 insideUnitSphere {
			get {
				while (true) {
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) {
						return p;
					}
				}
			}
		}
	}
}
