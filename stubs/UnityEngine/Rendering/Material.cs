// Stand-in for the engine's Material and Shader: a material holds its shader, its named colors, floats,
// textures with their offset and scale, and its keywords; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
	public class Shader : Object {
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader() {
		}

		/// <summary>The shader of that name; the same one each time it is asked for.</summary>
		public static Shader Find(string name) {
			Shader shader;
			// Here any name gets a shader, made on first request. The engine's Shader.Find gives
			// null for a name it has no shader for.
			if (!found.TryGetValue(name, out shader) || !shader) {
				shader = new Shader();
				shader.name = name;
				found[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object {
		const string mainTex = "_MainTex";
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		readonly HashSet<string> keywords = new HashSet<string>();
		/// <summary>The renderer this copy was made for when it read its material; null for a shared material.</summary>
		internal Renderer owner;

		public Material(Shader shader) {
			this.shader = shader;
			colors["_Color"] = Color.white;
			colors["_EmissionColor"] = Color.black;
		}

		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			foreach (KeyValuePair<string, Color> p in source.colors)
				colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source.floats)
				floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.textures)
				textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.offsets)
				offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.scales)
				scales[p.Key] = p.Value;
			keywords.UnionWith(source.keywords);
		}

		public Shader shader { get; set; }

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture {
			get {
				Texture t;
				return textures.TryGetValue(mainTex, out t) ? t : null;
			}
			set { textures[mainTex] = value; }
		}

		public Vector2 mainTextureOffset {
			get { return GetTextureOffset(mainTex); }
			set { SetTextureOffset(mainTex, value); }
		}

		public Vector2 mainTextureScale {
			get { return GetTextureScale(mainTex); }
			set { SetTextureScale(mainTex, value); }
		}

		public Color GetColor(string name) {
			Color c;
			return colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetColor(string name, Color value) {
			colors[name] = value;
		}

		public float GetFloat(string name) {
			float f;
			return floats.TryGetValue(name, out f) ? f : 0f;
		}

		public void SetFloat(string name, float value) {
			floats[name] = value;
		}

		public Vector2 GetTextureOffset(string name) {
			Vector2 v;
			return offsets.TryGetValue(name, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string name, Vector2 value) {
			offsets[name] = value;
		}

		public Vector2 GetTextureScale(string name) {
			Vector2 v;
			return scales.TryGetValue(name, out v) ? v : new Vector2(1f, 1f);
		}

		public void SetTextureScale(string name, Vector2 value) {
			scales[name] = value;
		}

		/// <summary>True for the standard color, texture and emission properties and for any property set.</summary>
		public bool HasProperty(string name) {
			// Answers from these three names and whatever has been set on this material, without
			// consulting the shader, whereas the engine asks the shader for its properties.
			return name == "_Color" || name == mainTex || name == "_EmissionColor" || colors.ContainsKey(name) ||
				floats.ContainsKey(name) || textures.ContainsKey(name) || offsets.ContainsKey(name) || scales.ContainsKey(name);
		}

		public void EnableKeyword(string keyword) {
			keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword) {
			keywords.Remove(keyword);
		}

		public bool IsKeywordEnabled(string keyword) {
			return keywords.Contains(keyword);
		}
	}
}
