// Stand-in for the engine's Object: the base of everything the engine owns. Destroyed objects compare
// equal to null; Destroy is deferred to the end of the frame; Instantiate clones whole hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal static readonly List<Object> all = new List<Object>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal bool destroyed;
		string objectName = "";

		public Object() {
			all.Add(this);
		}

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = !a, bNull = !b;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object o) {
			return this == o as Object;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>Every live object of type T, active or not.</summary>
		internal static List<T> Live<T>() {
			List<T> list = new List<T>();
			foreach (Object o in all) {
				if (o is T t && !o.destroyed)
					list.Add(t);
			}
			return list;
		}

		public static void Destroy(Object obj) {
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t) {
			if (!obj)
				return;
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyImmediate(Object obj) {
			if (!obj)
				return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow() {
			destroyed = true;
			all.Remove(this);
		}

		/// <summary>Runs the destroys whose time has come; called by the frame loop at the end of a frame.</summary>
		internal static void ProcessDestroys() {
			if (pendingDestroys.Count == 0)
				return;
			List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time);
			pendingDestroys.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due) {
				if (p.Key)
					p.Key.DestroyNow();
			}
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if (target is Component c)
				go = c.gameObject;
			if (go)
				go.transform.root.gameObject.scene = SceneManagement.SceneManager.dontDestroyOnLoadScene;
		}

		public static Object FindObjectOfType(Type type) {
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>Components on active objects and live assets of the type; the array's element type is the type asked for.</summary>
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (Object o in all) {
				if (o.destroyed || !type.IsInstanceOfType(o))
					continue;
				if (o is Component c && !c.gameObject.activeInHierarchy)
					continue;
				if (o is GameObject g && !g.activeInHierarchy)
					continue;
				// Anything that is neither a component nor a game object, such as a registered
				// asset, is returned here as long as it is not destroyed, whereas Unity leaves
				// assets out of this search.
				found.Add(o);
			}
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				array.SetValue(found[i], i);
			return (Object[])array;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return (T[])FindObjectsOfType(typeof(T));
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Clone(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			return (T)Clone(original, parent);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			T clone = (T)Clone(original, null);
			Transform t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
			if (t != null) {
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		static Object Clone(Object original, Transform parent) {
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null) {
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				// For an object that is not a game object or component, this copies every instance
				// field declared below Object, including private ones without SerializeField and
				// readonly ones, and skips only NonSerialized and const fields; Unity copies just
				// the serialized fields.
				CopyFields(original, copy, new Dictionary<Object, Object>(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			using (Host.Suspend()) {
				clone = CloneHierarchy(sourceGo, map);
				clone.name = sourceGo.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component)
						CopyFields(pair.Key, pair.Value, map, pair.Key.GetType().Assembly == typeof(Object).Assembly);
				}
				if (parent != null)
					clone.transform.SetParent(parent, false);
			}
			return map[original];
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfValue = source.activeSelf;
			foreach (Component c in source.components) {
				Component cc = c is Transform && c.GetType() == typeof(Transform) ? copy.transform : copy.AddComponent(c.GetType());
				map[c] = cc;
			}
			Transform st = source.transform, ct = copy.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			foreach (Transform child in st.children.ToArray()) {
				GameObject childCopy = CloneHierarchy(child.gameObject, map);
				childCopy.transform.SetParent(ct, false);
			}
			return copy;
		}

		/// <summary>Copies the serialized fields (all fields of the engine's own types), pointing references into the clone.</summary>
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool allFields) {
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || (!allFields && !IsSerialized(f)))
						continue;
					f.SetValue(to, CloneValue(f.GetValue(from), map));
				}
			}
		}

		internal static bool IsSerialized(FieldInfo f) {
			if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Assembly == typeof(Object).Assembly;
		}

		static object CloneValue(object value, Dictionary<Object, Object> map) {
			if (value == null)
				return null;
			if (value is Object o) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (value is Array array) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(CloneValue(array.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if (value is IList list && type.IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
					copy.Add(CloneValue(item, map));
				return copy;
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(value is string) && !(value is Delegate)) {
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map, true);
				return copy;
			}
			return value;
		}
	}
}
