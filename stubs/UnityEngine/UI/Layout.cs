// Stand-in for the engine's UI layout components: layout groups (padding, grid cell size and spacing),
// LayoutElement and AspectRatioFitter; they hold their settings and lay nothing out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class LayoutGroup : UIBehaviour {
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public class HorizontalLayoutGroup : LayoutGroup {
	}

	public class GridLayoutGroup : LayoutGroup {
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; } = Vector2.zero;
	}

	public class LayoutElement : UIBehaviour {
		public float preferredHeight { get; set; } = -1f;
	}

	public class AspectRatioFitter : UIBehaviour {
		public float aspectRatio { get; set; } = 1f;
	}
}
