// Stand-in for the engine's UI hit testing, as the host-facing part of Host: the host says whether the
// pointer is over UI.
namespace UnityEngine {
	public static partial class Host {
		/// <summary>Whether the pointer is over UI: EventSystem.IsPointerOverGameObject and RaycastAll answer by it.</summary>
		public static bool pointerOverUI;
	}
}
