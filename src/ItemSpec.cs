using UnityEngine;

/// <summary>
/// Where an item type's picture lies in items.png (6 x 11 frames): frame = type, 0 the empty slot.
/// </summary>
public static class ItemSpec {
	public static int GetFrameForItemType(byte type) {
		return type;
	}
}
