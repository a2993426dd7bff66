// Stand-in for the engine's Camera: a perspective camera looking along its transform's forward (+Z) axis.
// Camera.main is the first enabled camera tagged "MainCamera"; rays and screen points are computed from
// the transform, the field of view, the viewport rect and the Screen size. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		[NonSerialized] float aspectValue;
		[NonSerialized] bool aspectSet;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		/// <summary>The viewport on the screen, in fractions of the screen (0,0,1,1 is all of it).</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>Width over height: the viewport's pixel shape unless set; ResetAspect goes back to it.</summary>
		public float aspect {
			get { return aspectSet ? aspectValue : (Screen.width * rect.width) / (Screen.height * rect.height); }
			set {
				aspectValue = value;
				aspectSet = true;
			}
		}

		public void ResetAspect() {
			aspectSet = false;
		}

		/// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
		public static Camera main {
			get {
				foreach (Camera c in Live<Camera>()) {
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		/// <summary>Every enabled camera on an active object.</summary>
		public static Camera[] allCameras {
			get {
				List<Camera> cameras = new List<Camera>();
				foreach (Camera c in Live<Camera>()) {
					if (c.enabled && c.gameObject.activeInHierarchy)
						cameras.Add(c);
				}
				return cameras.ToArray();
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) {
			Rect r = rect;
			float w = Screen.width, h = Screen.height;
			return new Vector3((position.x - r.x * w) / (r.width * w), (position.y - r.y * h) / (r.height * h), position.z);
		}

		/// <summary>A ray from the near plane through the viewport point (0..1 across the camera's view).</summary>
		public Ray ViewportPointToRay(Vector3 position) {
			float tanHalf = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			Vector3 local = new Vector3((2f * position.x - 1f) * tanHalf * aspect, (2f * position.y - 1f) * tanHalf, 1f);
			Vector3 origin = transform.position + transform.TransformDirection(local * nearClipPlane);
			return new Ray(origin, transform.TransformDirection(local));
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		/// <summary>The viewport point (0..1 across the view) of a world point; z is its distance along the view.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 local = transform.InverseTransformDirection(position - transform.position);
			float tanHalf = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			return new Vector3(local.x / (local.z * tanHalf * aspect) * 0.5f + 0.5f, local.y / (local.z * tanHalf) * 0.5f + 0.5f, local.z);
		}

		/// <summary>The screen pixel of a world point; z is its distance along the view.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			Rect r = rect;
			float w = Screen.width, h = Screen.height;
			return new Vector3(r.x * w + v.x * r.width * w, r.y * h + v.y * r.height * h, v.z);
		}
	}
}
