// Stand-in for the engine's QualitySettings: the project's quality levels (the names HardwareDetect looks
// for), the current level and the anti-aliasing.
using System;

namespace UnityEngine {
	public static class QualitySettings {
		static readonly string[] levelNames = { "Simple", "Good", "Beautiful", "Fantastic", "Ultimate", "Custom" };
		static int level = 1;

		/// <summary>A copy of the level names, lowest first.</summary>
		public static string[] names {
			get { return (string[])levelNames.Clone(); }
		}

		public static int GetQualityLevel() {
			return level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
			level = Math.Clamp(index, 0, levelNames.Length - 1);
		}

		public static int antiAliasing { get; set; }
	}
}
