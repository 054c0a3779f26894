using UnityEngine;

public class ICloudWrapper : ICloudStore {
	public ICloudWrapper() {
	}

	public void DelteFile(string filename) {
		throw new System.NotImplementedException();
	}

	public bool ExistsFile(string filename) {
		throw new System.NotImplementedException();
	}

	public byte[] LoadFromCloudFile(string filename) {
		throw new System.NotImplementedException();
	}

	public void SaveToCloudFile(string filename, byte[] data) {
		throw new System.NotImplementedException();
	}

	public void SynchronizePull(bool flag) {
		throw new System.NotImplementedException();
	}
}
