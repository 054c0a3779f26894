using System.IO;
using UnityEngine;

public class ScenarioStats {
	public void Load(BinaryReader br) {
		throw new System.NotImplementedException();
	}
	public void Save(BinaryWriter bw) {
		throw new System.NotImplementedException();
	}
	public int statAlliesMoved;
	public int statEmployedAllies;
}
