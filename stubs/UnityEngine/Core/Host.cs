// The host's part of the engine stand-in: what the engine itself would do around the game's scripts.
// The example and the tests build objects, register scenes and resources, and run frames through it.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static partial class Host {
		/// <summary>Errors and exceptions logged through Debug since the last Reset.</summary>
		public static int errors;
		internal static int suspended;

		sealed class Suspension : IDisposable {
			public void Dispose() {
				if (--suspended > 0)
					return;
				foreach (Behaviour b in Behaviour.behaviours.ToArray()) {
					if (!b.destroyed && b.gameObject.activeInHierarchy)
						b.Activate();
				}
			}
		}

		/// <summary>While suspended, objects are built as a scene holds them: Awake and OnEnable run when it ends, after their fields are set.</summary>
		public static IDisposable Suspend() {
			suspended++;
			return new Suspension();
		}

		public static void RegisterScene(string name, Action build) {
			SceneManager.builders[name] = build;
		}

		public static void LoadScene(string name) {
			SceneManager.Load(name);
		}

		/// <summary>The application gains or loses focus: every active script hears OnApplicationFocus.</summary>
		public static void Focus(bool focus) {
			foreach (MonoBehaviour mb in Scripts()) {
				if (!mb.destroyed && mb.gameObject.activeInHierarchy)
					Messages.Call(mb, "OnApplicationFocus", focus, true);
			}
		}

		public static void RegisterResource(string path, Object asset) {
			Resources.assets[path] = asset;
		}

		/// <summary>Runs frames as the engine would: fixed steps, Update, coroutines, invokes, LateUpdate, OnGUI, end of frame.</summary>
		public static void RunFrames(int count, float deltaTime = 1f / 60f) {
			for (int i = 0; i < count; i++)
				RunFrame(deltaTime);
		}

		/// <summary>Runs frames until the given game time has passed (at least one frame).</summary>
		public static void RunSeconds(float seconds, float deltaTime = 1f / 60f) {
			float end = Time.time + seconds;
			do {
				RunFrame(deltaTime);
			} while (Time.time < end && Time.timeScale > 0f);
		}

		static void RunFrame(float deltaTime) {
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();
			MonoBehaviour[] scripts = Scripts();
			foreach (MonoBehaviour mb in scripts) {
				if (Runs(mb) && !mb.started) {
					mb.started = true;
					Messages.CallHook(mb, "Start");
				}
			}
			while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue) {
				Time.fixedTimeValue += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Call(Scripts(), "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Coroutine.fixedSteps++;
				Coroutine.Resume(Coroutine.Wait.FixedStep);
				Time.inFixedStep = false;
			}
			Call(scripts, "Update");
			Coroutine.Resume(Coroutine.Wait.Frame);
			foreach (MonoBehaviour mb in Scripts()) {
				if (mb.invocations.Count > 0 && !mb.destroyed)
					mb.RunInvokes();
			}
			Call(Scripts(), "LateUpdate");
			Call(Scripts(), "OnGUI");
			Coroutine.Resume(Coroutine.Wait.EndOfFrame);
			SceneManager.ProcessLoads();
			Object.ProcessDestroys();
		}

		static MonoBehaviour[] Scripts() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (Behaviour b in Behaviour.behaviours) {
				if (b is MonoBehaviour mb)
					list.Add(mb);
			}
			return list.ToArray();
		}

		static bool Runs(MonoBehaviour mb) {
			return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		static void Call(MonoBehaviour[] scripts, string hook) {
			foreach (MonoBehaviour mb in scripts) {
				if (Runs(mb) && mb.started)
					Messages.CallHook(mb, hook);
			}
		}

		/// <summary>A fresh world: every object gone, the clocks at zero, no input, scenes, resources or errors.</summary>
		public static void Reset() {
			foreach (Object o in Object.all.ToArray())
				o.destroyed = true;
			Object.all.Clear();
			Object.pendingDestroys.Clear();
			Behaviour.behaviours.Clear();
			SceneManager.Reset();
			Resources.assets.Clear();
			Time.Reset();
			Input.pendingKeys.Clear();
			Input.pendingAxes.Clear();
			Input.pendingMousePosition = Vector3.zero;
			Input.pendingTouches = new Touch[0];
			pointerOverUI = null;
			quitCalled = false;
			openedURLs.Clear();
			suspended = 0;
			errors = 0;
		}
	}
}
