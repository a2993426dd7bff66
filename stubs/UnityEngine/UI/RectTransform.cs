// Stand-in for the engine's RectTransform, RectTransformUtility and RectOffset: a UI transform with a size
// around a centered pivot; its anchored position is its local x and y (anchors at the parent's center).
// No layout is computed.
namespace UnityEngine {
	public class RectTransform : Transform {
		Vector2 sizeDeltaValue = new Vector2(100f, 100f);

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

		/// <summary>The local rectangle: sizeDelta around the pivot at its center.</summary>
		public Rect rect {
			get { return new Rect(-0.5f * sizeDeltaValue.x, -0.5f * sizeDeltaValue.y, sizeDeltaValue.x, sizeDeltaValue.y); }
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

	public class RectOffset {
		public int right { get; set; }
	}
}
