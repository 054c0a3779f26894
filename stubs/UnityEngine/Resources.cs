// Stand-in for the Unity engine: assets (TextAsset, Texture2D) loaded from a Resources folder on disk.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] data;

		internal TextAsset(byte[] data) { this.data = data ?? new byte[0]; }
		public byte[] bytes { get { return data; } }
	}

	public class Texture2D : Object
	{
		private static readonly byte[] pngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Reads the size from a PNG's IHDR chunk; false (size unchanged) if it is not a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only a PNG's size is read and JPG data is refused in this stub, unlike Unity, which
			// decodes PNG or JPG pixels into the texture.
			if (data == null || data.Length < 24)
				return false;
			for (int i = 0; i < pngSignature.Length; i++)
				if (data[i] != pngSignature[i])
					return false;
			width = ReadBigEndian(data, 16);
			height = ReadBigEndian(data, 20);
			return true;
		}

		private static int ReadBigEndian(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}
	}

	public static class Resources
	{
		/// <summary>Folder the assets are read from.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			string assetName = Path.GetFileName(path);
			string basePath = Path.Combine(root, path);
			if (File.Exists(basePath + ".bytes"))
				return new TextAsset(File.ReadAllBytes(basePath + ".bytes")) { name = assetName };
			string png = null;
			if (File.Exists(basePath + ".png"))
				png = basePath + ".png";
			else if (basePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase) && File.Exists(basePath))
				png = basePath;
			if (png == null)
				return null;
			Texture2D texture = new Texture2D(0, 0) { name = assetName };
			texture.LoadImage(File.ReadAllBytes(png));
			return texture;
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which frees the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
