using UnityEngine;
using System.IO;
using Boxit2;
using Boxit2.Complex_Requests;

/// <summary>
/// The Dropbox cloud: the cloud slots live as local copies in persistentDataPath (where
/// GameSavesList and ManagerPersistency read them) and as files under DROPBOX_APP_PATH, kept in
/// step through the BoxitClient.
/// </summary>
public class BoxitWrapper : ICloudStore {
	private SystemRegistry mReg;
	private BoxitClient client;

	public BoxitWrapper(SystemRegistry reg, Boxit2.BoxitClient client) {
		mReg = reg;
		this.client = client;
	}

	private static string LocalPath(string filename) {
		return Application.persistentDataPath + "/" + filename;
	}

	private static string RemotePath(string filename) {
		return GameSavesList.DROPBOX_APP_PATH + "/" + filename;
	}

	public void DeleteFile(string filename) {
		string error;
		File.Delete(LocalPath(filename));
		client.DeleteFile(RemotePath(filename), out error);
	}

	public bool ExistsFile(string filename) {
		return File.Exists(LocalPath(filename));
	}

	public byte[] LoadFromCloudFile(string filename) {
		return File.ReadAllBytes(LocalPath(filename));
	}

	public void SaveToCloudFile(string filename, byte[] data) {
		string error;
		File.WriteAllBytes(LocalPath(filename), data);
		client.UploadFile(filename, RemotePath(filename), out error);
	}

	/// <summary>
	/// Syncs every cloud slot (the newer side wins); stops at the first failure, e.g. when the
	/// service cannot be reached, leaving the local copies as they are.
	/// </summary>
	public void SynchronizePull(bool flag) {
		string error = null;
		if (GameSavesList.DROPBOX_APP_PATH != string.Empty) {
			// an existing folder answers a conflict, which is fine
			client.CreateFolder(GameSavesList.DROPBOX_APP_PATH, out string ignored);
		}
		for (int i = 1; i <= GameConfiguration.MAX_CLOUD_SAVES && error == null; i++) {
			string filename = GameSavesList.CLOUD_FILENAME_DROPBOX_PREFIX + i + ".sav";
			SyncMap map = new SyncMap();
			map.localPath = filename;
			map.localFile = File.Exists(LocalPath(filename)) ? new FileInfo(LocalPath(filename)) : null;
			map.remotePath = RemotePath(filename);
			map.success = (id, metadata, result) => error = null;
			map.failure = (id, message) => error = message;
			client.Sync(map);
		}
		if (error != null) {
			Debug.Log("Dropbox sync stopped: " + error);
		}
	}
}
