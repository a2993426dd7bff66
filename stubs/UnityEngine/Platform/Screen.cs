// Stand-in for the engine's Screen, Resolution, Cursor and CursorLockMode: a 1280x720 window at 96 dpi that the host may resize; the cursor state is held.
using System;

namespace UnityEngine {
	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen {
		internal static int widthValue = 1280;
		internal static int heightValue = 720;
		static bool fullScreenValue;

		public static int width {
			get { return widthValue; }
		}

		public static int height {
			get { return heightValue; }
		}

		public static float dpi {
			get { return 96f; }
		}

		public static bool fullScreen {
			get { return fullScreenValue; }
			set { fullScreenValue = value; }
		}

		/// <summary>The display's mode: here the window's size.</summary>
		public static Resolution currentResolution {
			get {
				Resolution r = new Resolution();
				r.width = widthValue;
				r.height = heightValue;
				return r;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen) {
			widthValue = width;
			heightValue = height;
			fullScreenValue = fullscreen;
		}
	}

	public enum CursorLockMode {
		None,
		Locked,
		Confined
	}

	public static class Cursor {
		static CursorLockMode lockStateValue = CursorLockMode.None;
		static bool visibleValue = true;

		public static CursorLockMode lockState {
			get { return lockStateValue; }
			set { lockStateValue = value; }
		}

		public static bool visible {
			get { return visibleValue; }
			set { visibleValue = value; }
		}
	}

	public static partial class Host {
		/// <summary>The screen's size in pixels (1280x720 until set).</summary>
		public static void SetScreenSize(int width, int height) {
			Screen.widthValue = width;
			Screen.heightValue = height;
		}
	}
}
