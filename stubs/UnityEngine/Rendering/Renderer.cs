// Stand-in for the engine's Renderer, MeshRenderer and the legacy ParticleRenderer: a renderer holds its
// materials and whether it is enabled. Reading material or materials first gives the renderer its own
// copies of the shared materials, as the engine does; nothing is drawn.
namespace UnityEngine {
	public class Renderer : Component {
		Material[] slots = new Material[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial {
			get { return slots.Length > 0 ? slots[0] : null; }
			set {
				Material[] m = slots.Length > 0 ? (Material[])slots.Clone() : new Material[1];
				m[0] = value;
				slots = m;
			}
		}

		/// <summary>The first material, made the renderer's own copy the first time it is read.</summary>
		public Material material {
			get {
				if (slots.Length == 0)
					return null;
				Material[] m = (Material[])slots.Clone();
				m[0] = OwnCopy(m[0]);
				slots = m;
				return m[0];
			}
		}

		/// <summary>A copy of the array of the renderer's own materials (each copied from the shared one on first read).</summary>
		public Material[] materials {
			get {
				Material[] m = new Material[slots.Length];
				for (int i = 0; i < m.Length; i++)
					m[i] = OwnCopy(slots[i]);
				slots = m;
				return (Material[])m.Clone();
			}
			set { slots = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		Material OwnCopy(Material shared) {
			if (shared == null || shared.owner == this)
				return shared;
			Material copy = new Material(shared);
			copy.name = shared.name + " (Instance)";
			copy.owner = this;
			return copy;
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class ParticleRenderer : Renderer {
	}
}
