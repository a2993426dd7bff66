// Stand-in for the engine's Texture, Texture2D, TextureFormat and Sprite: images hold their size; a PNG
// loaded into a texture gives it the width and height from the PNG header. No pixels are kept.
namespace UnityEngine {
	public enum TextureFormat {
		RGB24 = 3
	}

	public class Texture : Object {
		internal int widthValue;
		internal int heightValue;

		protected Texture() {
		}

		public int width {
			get { return widthValue; }
		}

		public int height {
			get { return heightValue; }
		}
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			widthValue = width;
			heightValue = height;
		}

		/// <summary>Takes the size from a PNG's header; other data gives the engine's 8x8 stand-in image and false.</summary>
		public bool LoadImage(byte[] data) {
			byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
			bool png = data != null && data.Length >= 24;
			for (int i = 0; png && i < signature.Length; i++)
				png = data[i] == signature[i];
			if (!png) {
				widthValue = 8;
				heightValue = 8;
				return false;
			}
			widthValue = BigEndian(data, 16);
			heightValue = BigEndian(data, 20);
			return true;
		}

		static int BigEndian(byte[] data, int at) {
			return (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
		}
	}

	public class Sprite : Object {
	}
}
