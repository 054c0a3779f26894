using UnityEngine;

public static class ScrollableItemList {
	public const byte SHOP_MODE_ASSIGN = 0;
}
