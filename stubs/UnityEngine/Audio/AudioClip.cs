// Stand-in for the engine's AudioClip: a named sound with a length in seconds; no samples are kept.
namespace UnityEngine {
	public sealed class AudioClip : Object {
		float lengthValue;

		AudioClip() {
		}

		/// <summary>Seconds the clip lasts.</summary>
		public float length {
			get { return lengthValue; }
		}

		/// <summary>A clip of lengthSamples samples at frequency samples per second, as the engine makes one.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.lengthValue = lengthSamples / (float)frequency;
			return clip;
		}
	}
}
