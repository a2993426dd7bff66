// Stand-in for the engine's Canvas and RenderMode: a UI root that holds its render mode; the default
// canvas material is one shared material, as in the engine.
namespace UnityEngine {
	public enum RenderMode {
		ScreenSpaceOverlay = 0,
		WorldSpace = 2
	}

	public class Canvas : Behaviour {
		static Material defaultMaterial;

		public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

		public static Material GetDefaultCanvasMaterial() {
			if (defaultMaterial == null) {
				defaultMaterial = new Material(Shader.Find("UI/Default"));
				defaultMaterial.name = "Default UI Material";
			}
			return defaultMaterial;
		}
	}
}
