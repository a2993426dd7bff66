// Stand-in for the engine's SystemInfo: a plain desktop machine with no gyroscope.
using System;

namespace UnityEngine {
	public static class SystemInfo {
		public static string deviceModel {
			get { return "Stand-in desktop"; }
		}

		public static string graphicsDeviceVersion {
			get { return "Stand-in (no rendering)"; }
		}

		public static bool supportsGyroscope {
			get { return false; }
		}
	}
}
