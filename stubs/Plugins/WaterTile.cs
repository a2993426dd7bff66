// Stand-in for the stock water assets' tile: a plain component marking a piece of a water surface.
namespace UnityStandardAssets.Water {
	public class WaterTile : UnityEngine.MonoBehaviour {
	}
}
