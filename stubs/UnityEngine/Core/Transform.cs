// Stand-in for the engine's Transform: the hierarchy, and local and world position, rotation and scale
// with the engine's math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum Space {
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;
		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		internal void CopyFrom(Transform other) {
			parentValue = other.parentValue;
			localPositionValue = other.localPositionValue;
			localRotationValue = other.localRotationValue;
			localScaleValue = other.localScaleValue;
			children.AddRange(other.children);
			if (parentValue != null)
				parentValue.children[parentValue.children.IndexOf(other)] = this;
		}

		public Vector3 localPosition {
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation {
			get { return localRotationValue; }
			set { localRotationValue = Quaternion.Normalize(value); }
		}

		public Vector3 localScale {
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 position {
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
		}

		public Vector3 localEulerAngles {
			get { return localRotationValue.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale {
			get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		public Transform parent {
			get { return parentValue; }
			set { SetParent(value, true); }
		}

		public Transform root {
			get { return parentValue == null ? this : parentValue.root; }
		}

		public void SetParent(Transform p) {
			SetParent(p, true);
		}

		/// <summary>Re-parents, keeping the world pose unless told otherwise; activation follows the new parent.</summary>
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == parentValue)
				return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			SceneManagement.Scene scene = gameObject.scene;
			GameObject.ChangeActivation(gameObject, () => {
				if (parentValue != null)
					parentValue.children.Remove(this);
				// The child keeps the scene it had, even under a parent in another scene; Unity
				// moves it into the parent's scene.
				gameObject.sceneValue = scene;
				parentValue = p;
				if (p != null)
					p.children.Add(this);
			});
			if (!worldPositionStays)
				return;
			position = pos;
			rotation = rot;
			if (p != null) {
				Vector3 ps = p.lossyScale;
				localScaleValue = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
			} else {
				localScaleValue = scale;
			}
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation) {
			this.position = position;
			this.rotation = rotation;
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
			return parentValue == null ? local : parentValue.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = parentValue == null ? p : parentValue.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotationValue) * (local - localPositionValue), localScaleValue);
		}

		public Vector3 TransformDirection(Vector3 direction) {
			return rotation * direction;
		}

		public Vector3 TransformDirection(float x, float y, float z) {
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction) {
			return Quaternion.Inverse(rotation) * direction;
		}

		public Vector3 TransformVector(Vector3 vector) {
			Vector3 local = localRotationValue * Vector3.Scale(localScaleValue, vector);
			return parentValue == null ? local : parentValue.TransformVector(local);
		}

		public Vector3 InverseTransformVector(Vector3 vector) {
			Vector3 local = parentValue == null ? vector : parentValue.InverseTransformVector(vector);
			return Divide(Quaternion.Inverse(localRotationValue) * local, localScaleValue);
		}

		static Vector3 Divide(Vector3 v, Vector3 s) {
			return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
		}

		public void Rotate(Vector3 eulers) {
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				localRotation = localRotationValue * q;
			else
				rotation = q * rotation;
		}

		public void Rotate(Vector3 axis, float angle) {
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self)
				localRotation = localRotationValue * q;
			else
				rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void Translate(Vector3 translation) {
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo) {
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public void Translate(float x, float y, float z) {
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo) {
			Translate(new Vector3(x, y, z), relativeTo);
		}

		/// <summary>A child by name, or by path ("a/b").</summary>
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				t = t.children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) {
			return children[index];
		}

		public bool IsChildOf(Transform p) {
			for (Transform t = this; t != null; t = t.parentValue) {
				if (t == p)
					return true;
			}
			return false;
		}

		/// <summary>Walks the children by index as the engine does, so a child moved out during the walk lets the next one slip past.</summary>
		public IEnumerator GetEnumerator() {
			for (int i = 0; i < children.Count; i++)
				yield return children[i];
		}
	}
}
