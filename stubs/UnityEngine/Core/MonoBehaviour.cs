// Stand-in for the engine's MonoBehaviour, the base of the game's scripts: delayed calls by name
// (Invoke) and coroutines, run by the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		[NonSerialized] internal readonly List<Invocation> invocations = new List<Invocation>();

		internal class Invocation {
			public string method;
			public float time;
			public float repeatRate;
		}

		public static void print(object message) {
			Debug.Log(message);
		}

		public void Invoke(string methodName, float time) {
			invocations.Add(new Invocation { method = methodName, time = Time.time + time, repeatRate = -1f });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invocations.Add(new Invocation { method = methodName, time = Time.time + time, repeatRate = repeatRate });
		}

		public void CancelInvoke() {
			invocations.Clear();
		}

		public void CancelInvoke(string methodName) {
			invocations.RemoveAll(i => i.method == methodName);
		}

		public bool IsInvoking(string methodName) {
			return invocations.Exists(i => i.method == methodName);
		}

		/// <summary>Calls the invocations that are due; a repeating one is scheduled again.</summary>
		internal void RunInvokes() {
			foreach (Invocation i in invocations.ToArray()) {
				if (destroyed || i.time > Time.time || !invocations.Contains(i))
					continue;
				if (i.repeatRate >= 0f)
					i.time += Math.Max(i.repeatRate, 0.0001f);
				else
					invocations.Remove(i);
				Messages.Call(this, i.method, null, false);
			}
		}

		/// <summary>Runs the routine to its first yield at once; the frame loop resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine(this, routine);
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			c.Step();
			return c;
		}

		internal void StopAllCoroutines() {
			foreach (Coroutine c in coroutines)
				c.done = true;
			coroutines.Clear();
		}
	}
}
