using UnityEngine;

public class CharPool : FlexList {
	public CharPool(SystemRegistry reg, int team) {
	}
	public void ApplyCurrenSortAlgorithm(int algo) {
		throw new System.NotImplementedException();
	}
	public void Deactivate(Char chr) {
		throw new System.NotImplementedException();
	}
	public int GetAverageLvl() {
		throw new System.NotImplementedException();
	}
	public Char GetCharByName(string name) {
		throw new System.NotImplementedException();
	}
	public FlexList GetChars() {
		throw new System.NotImplementedException();
	}
	public int GetMaxActiveFactionMembers() {
		throw new System.NotImplementedException();
	}
	public int GetMaxSize() {
		throw new System.NotImplementedException();
	}
	public int GetSpawnProbability() {
		throw new System.NotImplementedException();
	}
	public void SetMaxActiveFactionMembers(int n) {
		throw new System.NotImplementedException();
	}
	public void SetSpawnProbability(int p) {
		throw new System.NotImplementedException();
	}
}
