// Stand-in for the engine's Mesh and MeshFilter: a mesh holds its vertices (handed out and taken in as
// copies, like the engine); reading MeshFilter.mesh first gives the filter its own copy of the shared mesh.
namespace UnityEngine {
	public class Mesh : Object {
		Vector3[] vertexArray = new Vector3[0];
		/// <summary>The filter this copy was made for when it read its mesh; null for a shared mesh.</summary>
		internal MeshFilter owner;

		public Vector3[] vertices {
			get { return (Vector3[])vertexArray.Clone(); }
			set { vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public int vertexCount {
			get { return vertexArray.Length; }
		}
	}

	public class MeshFilter : Component {
		Mesh meshValue;

		public Mesh sharedMesh {
			get { return meshValue; }
			set { meshValue = value; }
		}

		/// <summary>The filter's own mesh: a copy of the shared mesh made on first read (a new empty mesh when there is none).</summary>
		public Mesh mesh {
			get {
				if (meshValue == null) {
					meshValue = new Mesh();
					meshValue.owner = this;
				} else if (meshValue.owner != this) {
					Mesh copy = new Mesh();
					copy.name = meshValue.name + " Instance";
					copy.vertices = meshValue.vertices;
					copy.owner = this;
					meshValue = copy;
				}
				return meshValue;
			}
		}
	}
}
