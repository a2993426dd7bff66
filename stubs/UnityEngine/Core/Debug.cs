// Stand-in for the engine's Debug: the console. Errors and exceptions are counted for the host.
using System;

namespace UnityEngine {
	/// <summary>
	/// Prints messages to the console and counts errors and exceptions in Host.errors; unlike
	/// Unity's, DrawLine and DrawRay draw nothing.
	/// </summary>
	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message) {
			Host.errors++;
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception) {
			Host.errors++;
			Console.WriteLine("Exception: " + exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color) {
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) {
		}

		public static void DrawRay(Vector3 start, Vector3 dir) {
		}
	}
}
