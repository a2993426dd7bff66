// Stand-in for the engine's Animator and AnimatorStateInfo: no animation runs; the animator holds the state
// it was told to play (by name or by hash) and its normalized time, and records the triggers set.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct AnimatorStateInfo {
		readonly string stateName;

		internal AnimatorStateInfo(string stateName, float normalizedTime) {
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
		}

		/// <summary>The hash of the state's name; Animator.Play(hash, ...) goes back to that state.</summary>
		public int fullPathHash {
			get { return Animator.Hash(stateName ?? ""); }
		}

		public float normalizedTime { get; }

		public bool IsName(string name) {
			return name == (stateName ?? "");
		}
	}

	public class Animator : Behaviour {
		static readonly Dictionary<int, string> hashedNames = new Dictionary<int, string>();
		[NonSerialized] string stateName = "";
		[NonSerialized] float stateTime;
		/// <summary>Every trigger set, in order.</summary>
		[NonSerialized] internal readonly List<string> triggers = new List<string>();

		/// <summary>A 32-bit FNV-1a hash of the name, remembered so Play(hash, ...) can find the name again.</summary>
		internal static int Hash(string name) {
			uint h = 2166136261;
			foreach (char c in name) {
				h ^= c;
				h *= 16777619;
			}
			hashedNames[(int)h] = name;
			return (int)h;
		}

		public void Play(string stateName) {
			this.stateName = stateName;
			stateTime = 0f;
		}

		/// <summary>Goes to the state with that hash at the given normalized time; an unknown hash changes nothing.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime) {
			string found;
			if (!hashedNames.TryGetValue(stateNameHash, out found))
				return;
			stateName = found;
			stateTime = normalizedTime;
		}

		public void SetTrigger(string name) {
			triggers.Add(name);
		}

		/// <summary>Back to the default (unnamed) state at time 0.</summary>
		public void Rebind() {
			stateName = "";
			stateTime = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo(stateName, stateTime);
		}
	}
}
