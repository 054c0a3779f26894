/*
 * Contract for keeping byte arrays in named cloud files.
 */
using UnityEngine;

public interface ICloudStore {
	void DeleteFile(string filename);
	bool ExistsFile(string filename);
	byte[] LoadFromCloudFile(string filename);
	void SaveToCloudFile(string filename, byte[] data);
	void SynchronizePull(bool flag);
}
