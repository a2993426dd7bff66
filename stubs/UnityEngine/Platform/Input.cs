// Stand-in for the engine's Input, Touch, TouchPhase and Gyroscope: keys, mouse, axes and touches that the host sets, taken into each frame at its start.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase {
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>One finger on the screen; the host fills in its values.</summary>
	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>No gyroscope on this player (SystemInfo.supportsGyroscope is false): it holds its values.</summary>
	public class Gyroscope {
		bool enabledValue;
		Quaternion attitudeValue = Quaternion.identity;

		internal Gyroscope() {
		}

		public bool enabled {
			get { return enabledValue; }
			set { enabledValue = value; }
		}

		public Quaternion attitude {
			get { return attitudeValue; }
		}
	}

	/// <summary>
	/// The host's pending state becomes the frame's state in BeginFrame, so a key or button is
	/// down or up (GetKeyDown/GetKeyUp/GetMouseButtonDown) for exactly the frame in which its state
	/// changed. Values set by the host hold until it sets them again. Mouse buttons are the keys
	/// Mouse0, Mouse1, ... Axes the host never set read 0.
	/// </summary>
	public static class Input {
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> pendingAxes = new Dictionary<string, float>();
		internal static Vector3 pendingMousePosition = Vector3.zero;
		internal static Touch[] pendingTouches = new Touch[0];

		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 mousePositionValue = Vector3.zero;
		static Touch[] touches = new Touch[0];
		static readonly Gyroscope gyroValue = new Gyroscope();

		/// <summary>Called by the frame loop once at the start of every frame.</summary>
		internal static void BeginFrame() {
			previousKeys = keys;
			keys = new HashSet<KeyCode>(pendingKeys);
			axes = new Dictionary<string, float>(pendingAxes);
			mousePositionValue = pendingMousePosition;
			touches = (Touch[])pendingTouches.Clone();
		}

		public static bool GetKey(KeyCode key) {
			return keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return keys.Contains(key) && !previousKeys.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key) {
			return !keys.Contains(key) && previousKeys.Contains(key);
		}

		public static bool GetMouseButton(int button) {
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button) {
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static Vector3 mousePosition {
			get { return mousePositionValue; }
		}

		public static int touchCount {
			get { return touches.Length; }
		}

		public static Touch GetTouch(int index) {
			return touches[index];
		}

		public static Gyroscope gyro {
			get { return gyroValue; }
		}
	}

	public static partial class Host {
		/// <summary>Holds the key down (or up) from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down) {
			if (down)
				Input.pendingKeys.Add(key);
			else
				Input.pendingKeys.Remove(key);
		}

		/// <summary>Mouse button 0 (left), 1 (right), 2 (middle), from the next frame on.</summary>
		public static void SetMouseButton(int button, bool down) {
			SetKey(KeyCode.Mouse0 + button, down);
		}

		/// <summary>In pixels from the screen's bottom left, from the next frame on.</summary>
		public static void SetMousePosition(Vector3 position) {
			Input.pendingMousePosition = position;
		}

		/// <summary>The axis's value ("Mouse X", "Horizontal", ...) from the next frame on, until set again.</summary>
		public static void SetAxis(string axisName, float value) {
			Input.pendingAxes[axisName] = value;
		}

		/// <summary>The touches of the next frames, until set again; none clears them.</summary>
		public static void SetTouches(params Touch[] touches) {
			Input.pendingTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}
	}
}
