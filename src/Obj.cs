using UnityEngine;

public class Obj {
	public string GetInfo() {
		throw new System.NotImplementedException();
	}
	public byte GetType() {
		throw new System.NotImplementedException();
	}
	public int GetX() {
		throw new System.NotImplementedException();
	}
	public int GetY() {
		throw new System.NotImplementedException();
	}
}
