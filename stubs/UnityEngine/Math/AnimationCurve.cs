// Stand-in for the engine's AnimationCurve: keys by time, evaluated by cubic Hermite interpolation with the keys' tangents.
using System;

namespace UnityEngine {
	public class AnimationCurve {
		private Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) {
			this.keys = keys;
		}

		// No keys: Evaluate gives 0.
		public AnimationCurve() {
			m_Keys = new Keyframe[0];
		}

		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		// A copy, sorted by time.
		public Keyframe[] keys {
			get { return (Keyframe[])m_Keys.Clone(); }
			set {
				Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
				m_Keys = sorted;
			}
		}

		public int length {
			get { return m_Keys.Length; }
		}

		public float Evaluate(float time) {
			if (m_Keys.Length == 0) {
				return 0f;
			}
			if (m_Keys.Length == 1) {
				return m_Keys[0].value;
			}
			Keyframe first = m_Keys[0];
			Keyframe last = m_Keys[m_Keys.Length - 1];
			float span = last.time - first.time;
			if (time < first.time) {
				time = Wrap(time, first.time, span, preWrapMode);
			} else if (time > last.time) {
				time = Wrap(time, first.time, span, postWrapMode);
			}
			if (time <= first.time) {
				return first.value;
			}
			if (time >= last.time) {
				return last.value;
			}
			int i = 1;
			while (m_Keys[i].time < time) {
				i++;
			}
			Keyframe k0 = m_Keys[i - 1];
			Keyframe k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) {
				return k1.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		// Loop and PingPong bring time back into the keys' span; the other modes leave it for the
		// end values to clamp.
		private static float Wrap(float time, float start, float span, WrapMode mode) {
			if (span <= 0f) {
				return time;
			}
			if (mode == WrapMode.Loop) {
				return start + Mathf.Repeat(time - start, span);
			}
			if (mode == WrapMode.PingPong) {
				float t = Mathf.Repeat(time - start, span * 2f);
				return start + (t > span ? span * 2f - t : t);
			}
			return time;
		}
	}
}
