// Stand-in for the engine's Time: the clocks, advanced only by the host's frame loop.
namespace UnityEngine {
	public static class Time {
		internal static float timeValue, deltaTimeValue, unscaledTimeValue, unscaledDeltaTimeValue, realtimeValue, fixedTimeValue;
		internal static bool inFixedStep;
		static float scale = 1f;

		public static float time {
			get { return inFixedStep ? fixedTimeValue : timeValue; }
		}

		public static float deltaTime {
			get { return inFixedStep ? fixedDeltaTime : deltaTimeValue; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale {
			get { return scale; }
			set { scale = Mathf.Max(0f, value); }
		}

		public static float unscaledTime {
			get { return unscaledTimeValue; }
		}

		public static float unscaledDeltaTime {
			get { return unscaledDeltaTimeValue; }
		}

		/// <summary>
		/// Advances only by each frame's dt, so it stays fixed within a frame; in Unity it follows
		/// the real clock on every read.
		/// </summary>
		public static float realtimeSinceStartup {
			get { return realtimeValue; }
		}

		public static int frameCount { get; internal set; }

		internal static void BeginFrame(float dt) {
			frameCount++;
			unscaledDeltaTimeValue = dt;
			unscaledTimeValue += dt;
			realtimeValue += dt;
			deltaTimeValue = dt * scale;
			timeValue += deltaTimeValue;
		}

		internal static void Reset() {
			timeValue = deltaTimeValue = unscaledTimeValue = unscaledDeltaTimeValue = realtimeValue = fixedTimeValue = 0f;
			frameCount = 0;
			scale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
