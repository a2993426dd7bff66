// Stand-in for the engine's Keyframe: a key of an AnimationCurve, its time, value and the slopes in and out of it.
namespace UnityEngine {
	public struct Keyframe {
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		// Both slopes 0.
		public Keyframe(float time, float value) {
			this.time = time;
			this.value = value;
			this.inTangent = 0f;
			this.outTangent = 0f;
		}
	}
}
