using UnityEngine;

public static class ItemSpec {
	public static int GetFrameForItemType(byte type) {
		throw new System.NotImplementedException();
	}
}
