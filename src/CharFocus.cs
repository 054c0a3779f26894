using System.IO;
using UnityEngine;

public class CharFocus {
	public void ApplyFocusBasedChangesAferCharReload(Char chr) {
		throw new System.NotImplementedException();
	}
	public int GetPoints() {
		throw new System.NotImplementedException();
	}
	public void ReadFocusLevels(Char chr, BinaryReader br) {
		throw new System.NotImplementedException();
	}
	public void WriteFocusLevels(BinaryWriter bw) {
		throw new System.NotImplementedException();
	}
}
