// Stand-in for the engine's Gizmos: editor-only drawing; the color is held and drawing does nothing.
namespace UnityEngine {
	public class Gizmos {
		public static Color color { get; set; } = Color.white;

		public static void DrawRay(Vector3 from, Vector3 direction) {
		}
	}
}
