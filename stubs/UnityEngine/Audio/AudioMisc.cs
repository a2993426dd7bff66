// Stand-in for the engine's AudioListener, AudioLowPassFilter, AudioSettings, AudioConfiguration and
// AudioSpeakerMode: they hold their values; the output device is a stereo one.
namespace UnityEngine {
	public enum AudioSpeakerMode {
		Stereo = 2
	}

	public struct AudioConfiguration {
		public AudioSpeakerMode speakerMode;
	}

	public static class AudioSettings {
		static AudioConfiguration configuration = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo };

		/// <summary>The best speaker mode the output device supports.</summary>
		public static AudioSpeakerMode driverCapabilities {
			get { return AudioSpeakerMode.Stereo; }
		}

		public static AudioConfiguration GetConfiguration() {
			return configuration;
		}

		public static bool Reset(AudioConfiguration config) {
			configuration = config;
			return true;
		}
	}

	public class AudioListener : Behaviour {
	}

	public class AudioLowPassFilter : Behaviour {
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
