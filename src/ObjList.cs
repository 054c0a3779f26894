using System.Collections;
using UnityEngine;

public class ObjList {
	public ObjList(SystemRegistry reg) {
	}
	public void Add(byte objType, string info, int x, int y) {
		throw new System.NotImplementedException();
	}
	public void Clear() {
		throw new System.NotImplementedException();
	}
	public CoordList GetCoords(int faction) {
		throw new System.NotImplementedException();
	}
	public IEnumerator GetEnumerator() {
		throw new System.NotImplementedException();
	}
	public int GetSize() {
		throw new System.NotImplementedException();
	}
	public bool IsOutpost(int x, int y) {
		throw new System.NotImplementedException();
	}
	public bool IsOutpostAlly(int x, int y) {
		throw new System.NotImplementedException();
	}
	public bool IsPillar(int x, int y) {
		throw new System.NotImplementedException();
	}
	public bool IsTreasure(int x, int y) {
		throw new System.NotImplementedException();
	}
}
