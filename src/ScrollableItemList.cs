using UnityEngine;

/// <summary>
/// A list of items on the scroll list camera, one ItemEntry a row; each row has its own object so
/// that rows beyond the list can be hidden. A tap on a row gives its index.
/// </summary>
public class ScrollableItemList {
	public const byte SHOP_MODE_ASSIGN = 0;
	public const byte SHOP_MODE_BUY = 1;
	public const byte SHOP_MODE_SELL = 3;

	private SystemRegistry mReg;
	private GameObject parent;
	private FlexList entries = new FlexList();	// ItemEntry
	private FlexList rows = new FlexList();		// GameObject, parent of an entry
	private FontBasic fontEmpty;
	private int size;

	public ScrollableItemList(SystemRegistry reg, GameObject parent) {
		mReg = reg;
		this.parent = parent;
		fontEmpty = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1f);
		fontEmpty.transform.parent = parent.transform;
		fontEmpty.SetText("No items.");
		fontEmpty.SetPosition(fontEmpty.GetCenterX(), 0.4f, -2f);
	}

	public void Show(FlexList items, byte shopMode, Char chr) {
		for (int i = 0; i < items.Count; i++) {
			if (i == entries.Count) {
				GameObject row = new GameObject("Item Row " + i);
				row.transform.parent = parent.transform;
				ItemEntry entry = new ItemEntry(mReg, row);
				entry.Create(i, (Item)items[i], shopMode, chr, false);
				entries.Add(entry);
				rows.Add(row);
			} else {
				((ItemEntry)entries[i]).SetPosition(i * ItemEntry.GetHeight(), shopMode, false);
				((ItemEntry)entries[i]).Assign((Item)items[i], shopMode, chr, false);
			}
		}
		for (int i = 0; i < rows.Count; i++) {
			((GameObject)rows[i]).SetActive(i < items.Count);
		}
		fontEmpty.SetActive(items.Count == 0);
		// the list keeps its scroll position while its length stays
		if (size != items.Count || !mReg.game.scrollListCamera.gameObject.activeSelf) {
			mReg.game.scrollListCamera.SetListHeight(items.Count * ItemEntry.GetHeight());
		}
		size = items.Count;
		mReg.game.scrollListCamera.SetActive(true);
	}

	/// <summary>
	/// The row under the released pointer, -1 for none or when the list was dragged.
	/// </summary>
	public int GetTappedIndex() {
		ScrollListCamera cam = mReg.game.scrollListCamera;
		Rect r = cam.GetComponent<Camera>().rect;
		float y = 1f - Input.mousePosition.y / Screen.height;
		if (cam.IsDragActive() || y < 1f - r.y - r.height || y > 1f - r.y) {
			return -1;
		}
		float listY = y - cam.ToScreenY(0f);
		int i = (int)(listY / ItemEntry.GetHeight());
		return listY >= 0 && i < size ? i : -1;
	}
}
