using UnityEngine;

/// <summary>
/// A piece of a part, such as a hose segment: it has a TouchAnim of its own but belongs to the
/// part whose TouchAnim is the nearest one above it. MouseOrbit and VRMouseOrbit let any segment
/// of a selected part be dragged, and Hose keeps the part selected while one of its segments is.
/// </summary>
public class TouchAnimSegment : MonoBehaviour {
	/// <summary>
	/// Whether the part this segment belongs to is selected; false when nothing above has a
	/// TouchAnim.
	/// </summary>
	public bool GetSelected() {
		Transform parent = transform.parent;
		if (!parent) {
			return false;
		}
		TouchAnim owner = parent.GetComponentInParent<TouchAnim>();
		return owner && owner.GetSelected();
	}
}
