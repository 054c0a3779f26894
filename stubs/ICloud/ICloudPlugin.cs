// Stand-in for the iCloud plug-in behind ICloudWrapper: the iCloud container is a folder.
using System.IO;

public static class ICloudPlugin {
	/// <summary>The folder standing for the iCloud container; ICloudWrapper sets it unless set before.</summary>
	public static string folder;

	public static bool Exists(string filename) {
		return File.Exists(Path.Combine(folder, filename));
	}

	public static byte[] Read(string filename) {
		return File.ReadAllBytes(Path.Combine(folder, filename));
	}

	public static void Write(string filename, byte[] data) {
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(Path.Combine(folder, filename), data);
	}

	public static void Delete(string filename) {
		File.Delete(Path.Combine(folder, filename));
	}
}
