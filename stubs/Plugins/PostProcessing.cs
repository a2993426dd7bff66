// Stand-in for the post-processing plugin: a behaviour that holds its profile, and a profile that holds
// one model per effect with its enabled flag (and the anti-aliasing settings). Nothing is rendered.
using System;

namespace UnityEngine.PostProcessing {
	public class PostProcessingBehaviour : MonoBehaviour {
		public PostProcessingProfile profile;
	}

	public class PostProcessingProfile : Object {
		public AntialiasingModel antialiasing = new AntialiasingModel();
		public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
		public BloomModel bloom = new BloomModel();
		public ColorGradingModel colorGrading = new ColorGradingModel();
		public EyeAdaptationModel eyeAdaptation = new EyeAdaptationModel();
	}

	[Serializable]
	public abstract class PostProcessingModel {
		public bool enabled;
	}

	[Serializable]
	public class AntialiasingModel : PostProcessingModel {
		public enum Method {
			Fxaa,
			Taa
		}

		[Serializable]
		public struct Settings {
			public Method method;
		}

		public Settings settings;
	}

	[Serializable]
	public class AmbientOcclusionModel : PostProcessingModel {
	}

	[Serializable]
	public class BloomModel : PostProcessingModel {
	}

	[Serializable]
	public class ColorGradingModel : PostProcessingModel {
	}

	[Serializable]
	public class EyeAdaptationModel : PostProcessingModel {
	}
}
