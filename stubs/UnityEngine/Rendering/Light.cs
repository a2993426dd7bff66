// Stand-in for the engine's Light, LensFlare, Projector and ReflectionProbe: scene effects that hold their
// values; nothing is lit or drawn.
namespace UnityEngine {
	public class Light : Behaviour {
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public Color color { get; set; } = Color.white;
	}

	public class LensFlare : Behaviour {
	}

	public class Projector : Behaviour {
		public Material material { get; set; }
	}

	public class ReflectionProbe : Behaviour {
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
	}
}
