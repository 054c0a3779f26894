using System.Collections;
using UnityEngine;

public class BuffList {
	public BuffList(SystemRegistry reg) {
	}
	public void AddBuff(Buff b) {
		throw new System.NotImplementedException();
	}
	public void Clear() {
		throw new System.NotImplementedException();
	}
	public IEnumerator GetEnumerator() {
		throw new System.NotImplementedException();
	}
	public int GetSize() {
		throw new System.NotImplementedException();
	}
}
