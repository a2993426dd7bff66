// Stand-in for the engine's coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction {
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// This type has no base class in this stub, whereas Unity's WaitForSecondsRealtime derives
	/// from CustomYieldInstruction and exposes keepWaiting and waitTime, so code that uses it as
	/// one of those will not compile here.
	/// </summary>
	public sealed class WaitForSecondsRealtime {
		internal readonly float seconds;

		public WaitForSecondsRealtime(float time) {
			seconds = time;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction {
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal enum Wait { Frame, Seconds, Realtime, FixedStep, EndOfFrame, Operation, Routine }

		internal static int fixedSteps;
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		Wait wait;
		float until;
		int stepFrame, stepFixed;
		AsyncOperation operation;
		Coroutine inner;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		/// <summary>Whether what it waits on is over, in the loop's phase (FixedStep, EndOfFrame, or else the update phase).</summary>
		internal bool Ready(Wait phase) {
			if (done)
				return false;
			switch (wait) {
				case Wait.FixedStep:
					return phase == Wait.FixedStep && fixedSteps > stepFixed;
				case Wait.EndOfFrame:
					return phase == Wait.EndOfFrame;
			}
			if (phase != Wait.Frame || Time.frameCount <= stepFrame)
				return false;
			switch (wait) {
				case Wait.Seconds:
					return Time.time >= until;
				case Wait.Realtime:
					return Time.realtimeSinceStartup >= until;
				case Wait.Operation:
					return operation.isDone;
				case Wait.Routine:
					return inner.done;
			}
			return true;
		}

		/// <summary>Runs the routine to its next yield and notes what it waits on.</summary>
		internal void Step() {
			stepFrame = Time.frameCount;
			stepFixed = fixedSteps;
			while (stack.Count > 0) {
				IEnumerator top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					Finish();
					return;
				}
				if (!more) {
					stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				wait = Wait.Frame;
				if (current is WaitForSeconds s) {
					wait = Wait.Seconds;
					until = Time.time + s.seconds;
				} else if (current is WaitForSecondsRealtime r) {
					wait = Wait.Realtime;
					until = Time.realtimeSinceStartup + r.seconds;
				} else if (current is WaitForFixedUpdate) {
					wait = Wait.FixedStep;
				} else if (current is WaitForEndOfFrame) {
					wait = Wait.EndOfFrame;
				} else if (current is AsyncOperation op) {
					wait = Wait.Operation;
					operation = op;
				} else if (current is Coroutine c) {
					wait = Wait.Routine;
					inner = c;
				}
				return;
			}
			Finish();
		}

		void Finish() {
			done = true;
			owner.coroutines.Remove(this);
		}

		/// <summary>Resumes every coroutine whose wait is over in this phase of the frame.</summary>
		internal static void Resume(Wait phase) {
			foreach (Behaviour b in Behaviour.behaviours.ToArray()) {
				if (b is MonoBehaviour mb && mb.coroutines.Count > 0 && !mb.destroyed) {
					foreach (Coroutine c in mb.coroutines.ToArray()) {
						if (c.Ready(phase))
							c.Step();
					}
				}
			}
		}
	}
}
