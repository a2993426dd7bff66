// Stand-in for the engine's GameObject: components, activation with the lifecycle calls it implies,
// messages by name, and lookup by name, path and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions {
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum PrimitiveType {
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal SceneManagement.Scene sceneValue;

		/// <summary>
		/// Any string can be assigned here, and an undefined tag is simply stored, whereas Unity
		/// throws when a tag missing from its tag list is set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			sceneValue = SceneManagement.SceneManager.GetActiveScene();
			Transform t = new Transform();
			t.gameObjectValue = this;
			components.Add(t);
		}

		public GameObject gameObject {
			get { return this; }
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		internal SceneManagement.Scene scene {
			get { return transform.root.gameObject.sceneValue; }
			set { sceneValue = value; }
		}

		public bool activeSelf {
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy {
			get {
				if (destroyed || !activeSelfValue)
					return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			if (value == activeSelfValue || destroyed)
				return;
			ChangeActivation(this, () => activeSelfValue = value);
		}

		/// <summary>Runs a change that may activate or deactivate a hierarchy, then makes the lifecycle calls it implies.</summary>
		internal static void ChangeActivation(GameObject root, Action change) {
			List<GameObject> hierarchy = new List<GameObject>();
			root.Collect(hierarchy);
			bool[] before = new bool[hierarchy.Count];
			for (int i = 0; i < hierarchy.Count; i++)
				before[i] = hierarchy[i].activeInHierarchy;
			change();
			for (int i = 0; i < hierarchy.Count; i++) {
				bool after = hierarchy[i].activeInHierarchy;
				if (after == before[i])
					continue;
				foreach (Component c in hierarchy[i].components.ToArray()) {
					Behaviour b = c as Behaviour;
					if (b == null)
						continue;
					if (after)
						b.Activate();
					else
						b.Deactivate();
				}
			}
		}

		internal void Collect(List<GameObject> list) {
			list.Add(this);
			foreach (Transform child in transform.children)
				child.gameObject.Collect(list);
		}

		internal override void DestroyNow() {
			if (destroyed)
				return;
			List<GameObject> hierarchy = new List<GameObject>();
			Collect(hierarchy);
			Transform parent = transform.parent;
			foreach (GameObject go in hierarchy) {
				foreach (Component c in go.components.ToArray()) {
					if (c is Behaviour b)
						b.Deactivate();
				}
			}
			foreach (GameObject go in hierarchy) {
				foreach (Component c in go.components.ToArray()) {
					if (c is Behaviour b)
						b.CallDestroyHook();
					c.destroyed = true;
					all.Remove(c);
				}
				go.destroyed = true;
				all.Remove(go);
			}
			if (parent != null)
				parent.children.Remove(transform);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType) {
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObjectValue = this;
			if (c is Transform t) {
				Transform old = transform;
				t.CopyFrom(old);
				components[0] = t;
				old.MarkDestroyed();
			} else {
				components.Add(c);
			}
			c.InitSerializedFields();
			if (c is Behaviour b && activeInHierarchy)
				b.Activate();
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T t && !c.destroyed)
					return t;
			}
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			}
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				if (c.GetType().Name == type && !c.destroyed)
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components) {
				if (c is T t && !c.destroyed)
					list.Add(t);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			List<GameObject> hierarchy = new List<GameObject>();
			Collect(hierarchy);
			foreach (GameObject go in hierarchy) {
				if (includeInactive || go.activeInHierarchy)
					list.AddRange(go.GetComponents<T>());
			}
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type) {
			List<Component> list = new List<Component>();
			foreach (Component c in GetComponentsInChildren<Component>())
				if (type.IsInstanceOfType(c))
					list.Add(c);
			Array array = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
				array.SetValue(list[i], i);
			return (Component[])array;
		}

		public T GetComponentInParent<T>() {
			T[] found = GetComponentsInParent<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInParent<T>() {
			List<T> list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent) {
				if (t.gameObject.activeInHierarchy)
					list.AddRange(t.gameObject.GetComponents<T>());
			}
			return list.ToArray();
		}

		public void SendMessage(string methodName) {
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			Messages.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value) {
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			Messages.Send(this, methodName, value, true, options);
		}

		public static GameObject CreatePrimitive(PrimitiveType type) {
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			// In this stub only spheres get a matching collider and every other shape gets a
			// BoxCollider, whereas Unity gives capsules and cylinders a CapsuleCollider and planes
			// and quads a MeshCollider; each call also assigns a freshly constructed Mesh instead
			// of the built-in shape.
			if (type == PrimitiveType.Sphere)
				go.AddComponent<SphereCollider>();
			else
				go.AddComponent<BoxCollider>();
			return go;
		}

		/// <summary>An active object by name, or by path ("a/b"; a leading "/" asks for a root).</summary>
		public static GameObject Find(string name) {
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Live<GameObject>()) {
				if (!go.activeInHierarchy || go.name != path[path.Length - 1])
					continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = path.Length - 2; i >= 0 && match; i--) {
					t = t.parent;
					match = t != null && t.name == path[i];
				}
				if (match && (!name.StartsWith("/") || t.parent == null))
					return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// An undefined tag gives an empty array in this stub, unlike Unity, which throws for a
			// tag that is not defined.
			return Live<GameObject>().FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
