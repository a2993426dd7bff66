using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A part's selection state and highlight. MouseOrbit, VRMouseOrbit, LevelUI's hint and
/// AutoDisassembler select and deselect the part by the OnSelected and OnDeselected messages, and
/// Disassemble.CanDrag refuses to drag a part that is not selected. With highlightOnSelect,
/// selecting tints the colours of the part's materials; deselecting gives them back.
/// </summary>
public class TouchAnim : MonoBehaviour {
	/// <summary>
	/// Off, a selection is kept without the tint (MouseOrbit does this for a redirected drag).
	/// </summary>
	public bool highlightOnSelect = true;

	/// <summary>
	/// Half way from a material's own colour toward this one.
	/// </summary>
	static readonly Color highlightColor = new Color(1.0f, 0.8f, 0.2f);
	const float highlightAmount = 0.5f;

	bool selected;
	/// <summary>
	/// Each tinted material with, at 0, the colour it had and, at 1, the tint it was given.
	/// </summary>
	Dictionary<Material, Color[]> tinted = new Dictionary<Material, Color[]>();

	public bool GetSelected() {
		return selected;
	}

	public void OnSelected() {
		selected = true;
		// A second select while tinted leaves the tint alone, so the tint is never taken as the
		// original colour.
		if (highlightOnSelect && tinted.Count == 0) {
			Highlight();
		}
	}

	public void OnDeselected() {
		selected = false;
		Unhighlight();
	}

	void Highlight() {
		foreach (Renderer rend in GetComponentsInChildren<Renderer>()) {
			// A renderer under another TouchAnim belongs to another part, which has its own
			// selection.
			if (rend.GetComponentInParent<TouchAnim>() != this) {
				continue;
			}
			foreach (Material mat in rend.materials) {
				if (!mat || tinted.ContainsKey(mat)) {
					continue;
				}
				Color original = mat.color;
				Color tint = Color.Lerp(original, highlightColor, highlightAmount);
				tint.a = original.a;
				mat.color = tint;
				tinted[mat] = new Color[] { original, tint };
			}
		}
	}

	void Unhighlight() {
		foreach (KeyValuePair<Material, Color[]> entry in tinted) {
			// A colour another script set during the selection (an LED, a toaster) is kept.
			if (entry.Key && entry.Key.color.Equals(entry.Value[1])) {
				entry.Key.color = entry.Value[0];
			}
		}
		tinted.Clear();
	}
}
