// Stand-in for the engine's RectTransform, RectTransformUtility and RectOffset: a UI transform with a size
// around a centered pivot; its anchored position is its local x and y. Its anchors are at the parent's center
// unless the host spreads them, and then its size is sizeDelta plus the spread part of the parent's size
// (the screen's for a root). No layout is computed.
namespace UnityEngine {
	public class RectTransform : Transform {
		Vector2 sizeDeltaValue = new Vector2(100f, 100f);
		internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		internal Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition {
			get {
				Vector3 p = localPosition;
				return new Vector2(p.x, p.y);
			}
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta {
			get { return sizeDeltaValue; }
			set { sizeDeltaValue = value; }
		}

		/// <summary>The local rectangle around the pivot at its center: sizeDelta plus the anchors' spread of the parent's size.</summary>
		public Rect rect {
			get {
				Vector2 size = sizeDeltaValue;
				if (anchorMinValue != anchorMaxValue) {
					RectTransform p = parent as RectTransform;
					Vector2 parentSize = p != null ? new Vector2(p.rect.width, p.rect.height) : new Vector2(Screen.width, Screen.height);
					size += Vector2.Scale(anchorMaxValue - anchorMinValue, parentSize);
				}
				return new Rect(-0.5f * size.x, -0.5f * size.y, size.x, size.y);
			}
		}

		/// <summary>The rect's corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
		public void GetWorldCorners(Vector3[] fourCornersArray) {
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
		}
	}

	public static class RectTransformUtility {
		/// <summary>The screen point of a world point seen by the camera; with no camera (an overlay canvas) the point itself.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) {
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 p = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(p.x, p.y);
		}
	}

	public static partial class Host {
		/// <summary>Sets the anchors as a scene would (0..1 of the parent's size); spread apart, they stretch the rect with its parent.</summary>
		public static void SetAnchors(RectTransform rectTransform, Vector2 anchorMin, Vector2 anchorMax) {
			rectTransform.anchorMinValue = anchorMin;
			rectTransform.anchorMaxValue = anchorMax;
		}
	}

	public class RectOffset {
		public int right { get; set; }
	}
}
