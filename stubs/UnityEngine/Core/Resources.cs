// Stand-in for the engine's Resources: what the host registered under a path, else null.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Resources {
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) {
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path) as T;
		}

		public static AsyncOperation UnloadUnusedAssets() {
			return new AsyncOperation { isDone = true, progress = 1f };
		}
	}
}
