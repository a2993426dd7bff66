// Stand-in for the engine's AudioSource and AudioRolloffMode: a source holds its settings and plays its clip
// in game time: from Play until the clip's length has passed (a loop until Stop). A playOnAwake source plays
// each time it is enabled; disabling a source stops it. One-shots are recorded. No sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum AudioRolloffMode {
		Logarithmic = 0,
		Linear = 1
	}

	public class AudioSource : Behaviour {
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] float startTime;
		[NonSerialized] float pausedAt;
		[NonSerialized] float playLength;
		/// <summary>The clips given to PlayOneShot, in order.</summary>
		[NonSerialized] internal readonly List<AudioClip> oneShots = new List<AudioClip>();

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
		public float spatialBlend { get; set; }
		public float volume { get; set; } = 1f;

		/// <summary>True from Play (or PlayDelayed) until the clip's length has passed in game time; a loop until Stop.
		/// A disabled source, or one on an inactive object, is not playing.</summary>
		public bool isPlaying {
			get {
				if (!playing)
					return false;
				if (!enabled || !gameObject.activeInHierarchy || (!loop && Time.time >= startTime + playLength)) {
					playing = false;
					return false;
				}
				return true;
			}
		}

		/// <summary>Plays the clip from the start, or from where Pause left it; nothing without a clip.</summary>
		public void Play() {
			PlayAt(0f);
		}

		public void PlayDelayed(float delay) {
			PlayAt(delay);
		}

		void PlayAt(float delay) {
			if (clip == null)
				return;
			if (!enabled || !gameObject.activeInHierarchy) {
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			startTime = paused ? Time.time - pausedAt : Time.time + delay;
			playLength = clip.length;
			playing = true;
			paused = false;
		}

		public void Pause() {
			if (!isPlaying)
				return;
			pausedAt = Time.time - startTime;
			playing = false;
			paused = true;
		}

		public void Stop() {
			playing = false;
			paused = false;
		}

		/// <summary>Records the clip; it does not change isPlaying.</summary>
		public void PlayOneShot(AudioClip clip) {
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip != null)
				oneShots.Add(clip);
		}

		/// <summary>Called by the lifecycle each time the source is enabled: plays the clip if playOnAwake.</summary>
		internal void EnablePlay() {
			if (playOnAwake && clip != null)
				Play();
		}
	}
}
