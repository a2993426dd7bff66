// Stand-in for the engine's Component and Behaviour: what is attached to a GameObject, the lifecycle
// calls (Awake, OnEnable, OnDisable, OnDestroy) and the delivery of messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject gameObjectValue;

		public GameObject gameObject {
			get { return gameObjectValue; }
		}

		public Transform transform {
			get { return gameObjectValue.transform; }
		}

		public override string name {
			get { return gameObjectValue.name; }
			set { gameObjectValue.name = value; }
		}

		internal override void DestroyNow() {
			// Asking this stub to destroy a Transform does nothing and logs nothing, unlike Unity,
			// which refuses with a logged error that says to destroy the game object instead.
			if (destroyed || this is Transform)
				return;
			if (this is Behaviour b) {
				b.Deactivate();
				b.CallDestroyHook();
			}
			MarkDestroyed();
		}

		internal void MarkDestroyed() {
			destroyed = true;
			all.Remove(this);
			gameObjectValue.components.Remove(this);
		}

		/// <summary>As the engine's serializer leaves them: serialized arrays, lists, strings and data classes are never null.</summary>
		internal void InitSerializedFields() {
			if (GetType().Assembly == typeof(Object).Assembly)
				return;
			for (Type t = GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!IsSerialized(f) || f.GetValue(this) != null)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof(string))
						f.SetValue(this, "");
					else if (ft.IsArray)
						f.SetValue(this, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(this, Activator.CreateInstance(ft));
					else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(this, Activator.CreateInstance(ft));
				}
			}
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type) {
			return gameObject.GetComponent(type);
		}

		public Component GetComponent(string type) {
			return gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>() {
			return gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>() {
			return gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return gameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type) {
			return gameObject.GetComponentsInChildren(type);
		}

		public T GetComponentInParent<T>() {
			return gameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>() {
			return gameObject.GetComponentsInParent<T>();
		}

		public void SendMessage(string methodName) {
			gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			gameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value) {
			gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			gameObject.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component {
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		bool enabledValue = true;
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool enabledActive;
		[NonSerialized] internal bool started;

		public Behaviour() {
			behaviours.Add(this);
		}

		public bool enabled {
			get { return enabledValue; }
			set {
				if (value == enabledValue)
					return;
				enabledValue = value;
				if (!awoken || !gameObject.activeInHierarchy)
					return;
				if (value)
					Activate();
				else
					Deactivate();
			}
		}

		/// <summary>Awake the first time the object is active, then OnEnable when enabled.</summary>
		internal void Activate() {
			if (destroyed || Host.suspended > 0)
				return;
			if (!awoken) {
				awoken = true;
				Messages.CallHook(this, "Awake");
			}
			if (enabledValue && !enabledActive && !destroyed && gameObject.activeInHierarchy) {
				enabledActive = true;
				if (this is AudioSource source)
					source.EnablePlay();
				Messages.CallHook(this, "OnEnable");
			}
		}

		internal void Deactivate() {
			if (enabledActive) {
				enabledActive = false;
				if (this is AudioSource source)
					source.Stop();
				Messages.CallHook(this, "OnDisable");
			}
			if (this is MonoBehaviour mb)
				mb.StopAllCoroutines();
		}

		internal void CallDestroyHook() {
			if (awoken)
				Messages.CallHook(this, "OnDestroy");
			behaviours.Remove(this);
		}
	}

	/// <summary>Delivers messages and lifecycle calls by name to scripts, public or not.</summary>
	internal static class Messages {
		static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
				}
			}
			found = list.ToArray();
			cache[key] = found;
			return found;
		}

		internal static bool HasHook(Behaviour b, string name) {
			return b is MonoBehaviour && Find(b.GetType(), name).Length > 0;
		}

		internal static void CallHook(Behaviour b, string name) {
			if (b is MonoBehaviour)
				Call(b, name, null, false);
		}

		/// <summary>Calls the method on the script; false when it has none of that name.</summary>
		internal static bool Call(Component c, string name, object value, bool hasValue) {
			MethodInfo[] methods = Find(c.GetType(), name);
			if (methods.Length == 0)
				return false;
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in methods) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) {
					chosen = m;
					args = new object[] { value };
					break;
				}
				if (ps.Length == 0 && chosen == null) {
					chosen = m;
					args = new object[0];
				}
			}
			if (chosen == null) {
				Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": " +
					(hasValue ? "the value " + value + " does not fit its parameter" : "calling it with no parameters but the function requires 1"));
				return true;
			}
			try {
				object result = chosen.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb)
					mb.StartCoroutine(routine);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			if (!go || !go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed)
					received |= Call(c, name, value, hasValue);
			}
			CheckReceiver(received, name, options);
			return received;
		}

		internal static void CheckReceiver(bool received, string name, SendMessageOptions options) {
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
