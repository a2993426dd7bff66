using UnityEngine;

namespace PrinoDex.Utilities {
	/// <summary>
	/// The renderer of a rope, such as a hose made of jointed segments. It holds the material the
	/// rope is drawn with.
	/// </summary>
	public class RopeRenderer : MonoBehaviour {
		[SerializeField]
		private Material material;

		public Material Material {
			get { return material; }
			set { material = value; }
		}
	}
}
