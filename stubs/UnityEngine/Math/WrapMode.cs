// Stand-in for the engine's WrapMode: how an AnimationCurve answers outside its keys.
namespace UnityEngine {
	public enum WrapMode {
		// Holds the end value, as ClampForever does.
		Default = 0,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}
}
