// Stand-in for the engine's UI hit testing, as the host-facing part of Host: the host says which UI object
// the pointer is over.
namespace UnityEngine {
	public static partial class Host {
		/// <summary>The UI object under the pointer, or null when it is over none: EventSystem.RaycastAll answers by it.</summary>
		public static GameObject pointerOverUI;
	}
}
