// Stand-in for the engine's VR namespace, which the game only imports.
namespace UnityEngine.VR {
	static class VRNamespace {
	}
}
