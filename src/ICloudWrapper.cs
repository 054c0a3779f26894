using UnityEngine;
using System.IO;

/// <summary>
/// The iCloud cloud: the slots live only in the iCloud container of the plug-in.
/// </summary>
public class ICloudWrapper : ICloudStore {
	public ICloudWrapper() {
		if (ICloudPlugin.folder == null) {
			ICloudPlugin.folder = Path.Combine(Application.persistentDataPath, "icloud");
		}
	}

	public void DeleteFile(string filename) {
		ICloudPlugin.Delete(filename);
	}

	public bool ExistsFile(string filename) {
		return ICloudPlugin.Exists(filename);
	}

	public byte[] LoadFromCloudFile(string filename) {
		return ICloudPlugin.Read(filename);
	}

	public void SaveToCloudFile(string filename, byte[] data) {
		ICloudPlugin.Write(filename, data);
	}

	/// <summary>
	/// The container is always up to date, so there is nothing to pull.
	/// </summary>
	public void SynchronizePull(bool flag) {
	}
}
