// Stand-in for the engine's UI graphics: Graphic (a color), Text, Image and RawImage; they hold what they
// show; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic {
		public string text { get; set; } = "";
	}

	public class Image : Graphic {
		float fill = 1f;

		public Sprite sprite { get; set; }

		/// <summary>How much of the image is shown, kept within 0..1.</summary>
		public float fillAmount {
			get { return fill; }
			set { fill = Mathf.Clamp(value, 0f, 1f); }
		}
	}

	public class RawImage : Graphic {
		public Texture texture { get; set; }
	}
}
