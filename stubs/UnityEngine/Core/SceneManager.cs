// Stand-in for the engine's scene management: a scene is what the builder the host registered under its
// name makes; loading one removes the root objects not kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
	public struct Scene {
		readonly string sceneName;

		internal Scene(string name) {
			sceneName = name;
		}

		public string name {
			get { return sceneName ?? ""; }
		}

		public GameObject[] GetRootGameObjects() {
			string n = name;
			return Object.Live<GameObject>().FindAll(go => go.transform.parent == null && go.sceneValue.name == n).ToArray();
		}
	}

	public static class SceneManager {
		internal static readonly Scene dontDestroyOnLoadScene = new Scene("DontDestroyOnLoad");
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();
		static Scene active = new Scene("");

		public static Scene GetActiveScene() {
			return active;
		}

		/// <summary>Loads over the next frames: the progress reaches 0.9 at the end of this frame, the scene is built at the end of the next.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) {
			if (!builders.ContainsKey(sceneName)) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		/// <summary>Called by the frame loop at the end of each frame.</summary>
		internal static void ProcessLoads() {
			foreach (KeyValuePair<string, AsyncOperation> p in pending.ToArray()) {
				if (p.Value.progress < 0.9f) {
					p.Value.progress = 0.9f;
					continue;
				}
				pending.Remove(p);
				Load(p.Key);
				p.Value.progress = 1f;
				p.Value.isDone = true;
			}
		}

		internal static void Load(string sceneName) {
			foreach (GameObject go in Object.Live<GameObject>()) {
				if (go && go.transform.parent == null && go.sceneValue.name != dontDestroyOnLoadScene.name)
					Object.DestroyImmediate(go);
			}
			active = new Scene(sceneName);
			using (Host.Suspend()) {
				builders[sceneName]();
			}
		}

		internal static void Reset() {
			builders.Clear();
			pending.Clear();
			active = new Scene("");
		}
	}
}
