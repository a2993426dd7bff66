// Stand-in for the engine's LayerMask: a bit mask of layers, and a fixed table of layer names (the engine's builtins, then the game's own from 8).
using System;

namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] table = BuildNames();

		int mask;

		static string[] BuildNames() {
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			// The layer names the game's code asks for, from 8 in alphabetical order.
			names[8] = "ConcaveRehit";
			names[9] = "Shadow";
			names[10] = "ShatterTool";
			return names;
		}

		public int value {
			get { return mask; }
			set { mask = value; }
		}

		public static implicit operator int(LayerMask mask) {
			return mask.mask;
		}

		public static implicit operator LayerMask(int intVal) {
			LayerMask m = new LayerMask();
			m.mask = intVal;
			return m;
		}

		/// <summary>The layer's index, or -1 for a name not in the table.</summary>
		public static int NameToLayer(string layerName) {
			for (int i = 0; i < table.Length; i++) {
				if (table[i] != null && table[i] == layerName)
					return i;
			}
			return -1;
		}

		/// <summary>The layer's name, or "" for a layer with none.</summary>
		public static string LayerToName(int layer) {
			if (layer < 0 || layer >= table.Length)
				return "";
			return table[layer] ?? "";
		}

		/// <summary>The mask of the named layers; names not in the table add nothing.</summary>
		public static int GetMask(params string[] layerNames) {
			int result = 0;
			foreach (string name in layerNames) {
				int layer = NameToLayer(name);
				if (layer >= 0)
					result |= 1 << layer;
			}
			return result;
		}
	}
}
