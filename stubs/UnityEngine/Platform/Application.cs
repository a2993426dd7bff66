// Stand-in for the engine's Application and RuntimePlatform: a desktop player (not the editor) with its data and cache folders under a temporary folder; Quit and OpenURL are recorded in Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
	public enum RuntimePlatform {
		WindowsPlayer,
		WindowsEditor,
		OSXPlayer,
		LinuxPlayer,
		Android,
		IPhonePlayer,
		WSAPlayerX86,
		WSAPlayerX64,
		WSAPlayerARM
	}

	public static class Application {
		// One folder per process, so runs side by side do not share files.
		static readonly string root = Path.Combine(Path.GetTempPath(), "game-standin-" + Environment.ProcessId);
		static int targetFrameRateValue = -1;

		public static bool isEditor {
			get { return false; }
		}

		public static RuntimePlatform platform {
			get { return RuntimePlatform.WindowsPlayer; }
		}

		public static int targetFrameRate {
			get { return targetFrameRateValue; }
			set { targetFrameRateValue = value; }
		}

		public static string persistentDataPath {
			get { return Folder("files"); }
		}

		public static string temporaryCachePath {
			get { return Folder("cache"); }
		}

		static string Folder(string name) {
			string path = Path.Combine(root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Writes a blank PNG of the screen's size times superSize; a relative file name is taken
		/// under persistentDataPath (so "../cache/x.png" lands in temporaryCachePath).
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize) {
			string path = Path.GetFullPath(Path.Combine(persistentDataPath, filename));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			int scale = Math.Max(1, superSize);
			File.WriteAllBytes(path, BlankPng(Screen.width * scale, Screen.height * scale));
		}

		public static void Quit() {
			Host.quitCalled = true;
		}

		public static void OpenURL(string url) {
			Host.openedURLs.Add(url);
		}

		/// <summary>An opaque black 8-bit RGB PNG.</summary>
		static byte[] BlankPng(int width, int height) {
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			PutInt(header, 0, width);
			PutInt(header, 4, height);
			header[8] = 8; // bit depth
			header[9] = 2; // colour type: RGB
			WriteChunk(png, "IHDR", header);
			MemoryStream data = new MemoryStream();
			using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true)) {
				// Each row: filter byte 0, then three zero bytes per pixel.
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++)
					z.Write(row, 0, row.Length);
			}
			WriteChunk(png, "IDAT", data.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream s, string type, byte[] data) {
			byte[] buffer = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
				buffer[i] = (byte)type[i];
			Array.Copy(data, 0, buffer, 4, data.Length);
			byte[] number = new byte[4];
			PutInt(number, 0, data.Length);
			s.Write(number, 0, 4);
			s.Write(buffer, 0, buffer.Length);
			PutInt(number, 0, (int)Crc32(buffer));
			s.Write(number, 0, 4);
		}

		static void PutInt(byte[] b, int at, int value) {
			b[at] = (byte)(value >> 24);
			b[at + 1] = (byte)(value >> 16);
			b[at + 2] = (byte)(value >> 8);
			b[at + 3] = (byte)value;
		}

		static uint Crc32(byte[] bytes) {
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in bytes) {
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return ~crc;
		}
	}

	public static partial class Host {
		/// <summary>Set once the game calls Application.Quit.</summary>
		public static bool quitCalled;
		/// <summary>Every URL the game asked Application.OpenURL to open, in order.</summary>
		public static readonly List<string> openedURLs = new List<string>();
	}
}
