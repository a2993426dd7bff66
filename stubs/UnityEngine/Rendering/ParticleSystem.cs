// Stand-in for the engine's ParticleSystem (with its main and collision modules) and the legacy
// ParticleEmitter: they hold their settings and play state in game time; no particles are made. A system that
// does not loop stops by itself once its duration and its particles' lifetime have passed.
using System;

namespace UnityEngine {
	public class ParticleSystem : Component {
		float durationValue = 5f;
		bool loopValue = true;
		bool collisionEnabled;
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] bool played;
		[NonSerialized] float startTime;
		[NonSerialized] float heldTime;

		/// <summary>A view of the system's main settings; changes through it change the system.</summary>
		public struct MainModule {
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) {
				this.system = system;
			}

			public float duration {
				get { return system.durationValue; }
				set { system.durationValue = value; }
			}

			public bool loop {
				get { return system.loopValue; }
				set { system.loopValue = value; }
			}
		}

		/// <summary>A view of the system's collision settings; changes through it change the system.</summary>
		public struct CollisionModule {
			readonly ParticleSystem system;

			internal CollisionModule(ParticleSystem system) {
				this.system = system;
			}

			public bool enabled {
				get { return system.collisionEnabled; }
				set { system.collisionEnabled = value; }
			}
		}

		public MainModule main {
			get { return new MainModule(this); }
		}

		public CollisionModule collision {
			get { return new CollisionModule(this); }
		}

		public float startLifetime { get; set; } = 5f;

		public bool isPlaying {
			get {
				End();
				return playing;
			}
		}

		/// <summary>Seconds of playback: the game time since Play while playing, else where it stopped.</summary>
		public float time {
			get {
				End();
				return playing ? Time.time - startTime : heldTime;
			}
		}

		/// <summary>Starts playing from the beginning, or from where Simulate left it; nothing while already playing.</summary>
		public void Play() {
			End();
			if (playing)
				return;
			startTime = Time.time - (paused ? heldTime : 0f);
			playing = true;
			paused = false;
			played = true;
		}

		public void Stop() {
			End();
			if (playing)
				heldTime = Time.time - startTime;
			playing = false;
			paused = false;
		}

		/// <summary>Stops a system that does not loop once duration + startLifetime have passed since Play.</summary>
		void End() {
			if (playing && !loopValue && Time.time - startTime >= durationValue + startLifetime) {
				heldTime = durationValue + startLifetime;
				playing = false;
			}
		}

		/// <summary>Fast-forwards a restarted system by t seconds and leaves it paused there.</summary>
		public void Simulate(float t) {
			playing = false;
			paused = true;
			heldTime = t;
		}

		/// <summary>True while playing, while paused with particles left, or within duration + startLifetime after Play.</summary>
		public bool IsAlive() {
			if (playing)
				return true;
			if (paused)
				return heldTime < durationValue + startLifetime;
			return played && Time.time - startTime < durationValue + startLifetime;
		}
	}

	public class ParticleEmitter : Component {
		public bool emit { get; set; } = true;
	}
}
