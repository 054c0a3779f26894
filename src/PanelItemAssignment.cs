/*
 * Picker for equipping one item. Show stores the item and callback, resets to page 1, builds the
 * widgets once and fills the page. InitEntries maps page slot i to pool index (pageNo - 1) *
 * ENTRIES_PER_PAGE + i and gives each ItemAssignEntry its unit, or null past the pool's end.
 * Update, on a mouse release, checks Back, then the page buttons, then the grid cells, whose
 * rectangles come from ItemAssignEntry's layout constants.
 */
using UnityEngine;

/// <summary>
/// A grid of the ally pool's units (ItemAssignEntry cells, pages of 12) with the attribute change
/// an item would bring each. A tap on a unit equips the item there (the unit's old item goes into
/// the inventory) and ticks the unit. Back returns through the callback.
/// </summary>
public class PanelItemAssignment : MonoBehaviour {
	const int ENTRIES_PER_PAGE = ItemAssignEntry.COLS_PER_PAGE * ItemAssignEntry.ROWS_PER_PAGE;

	private SystemRegistry mReg;
	private GUICallbackDelegate callInputHandler;
	protected MouseController mouseController = new MouseController();
	private bool flagInitialized;

	private Item item;
	private int pageNo;
	private ItemAssignEntry[] entries = new ItemAssignEntry[ENTRIES_PER_PAGE];
	private FontBasic fontTitle;
	private FontBasic fontPage;
	private Button btnPrev;
	private Button btnNext;
	private Button btnBack;

	public void Show(SystemRegistry reg, Item item, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		this.item = item;
		callInputHandler = callbackFunction;
		// Pages are counted from 1.
		pageNo = 1;
		if (flagInitialized == false) {
			CreateEntries();
			flagInitialized = true;
		}
		InitEntries();
		gameObject.SetActive(true);
		mouseController.Reset();
	}

	private void CreateEntries() {
		mReg.factory.CreateBackground(mReg, mReg.game.orthoCamera, gameObject.transform);
		fontTitle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1f);
		fontTitle.transform.parent = gameObject.transform;
		fontTitle.SetPosition(0.015f, 0.03f, -1f);
		fontPage = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1f);
		fontPage.transform.parent = gameObject.transform;
		for (int i = 0; i < ENTRIES_PER_PAGE; i++) {
			entries[i] = new ItemAssignEntry(mReg, gameObject);
			// Cells start without a unit; InitEntries assigns the real ones right after.
			entries[i].Init(i, null, item);
		}
		btnPrev = mReg.factory.CreateButton(mReg, gameObject.transform, "Prev", 0.015f, 0.9f);
		btnNext = mReg.factory.CreateButton(mReg, gameObject.transform, "Next", 0.16f, 0.9f);
		btnBack = mReg.factory.CreateButton(mReg, gameObject.transform, "Back", 0.86f, 0.9f);
	}

	private int GetNoOfPages() {
		// Rounds up and never returns less than 1: 25 units at 12 a page give (25 + 11) / 12 = 3
		// pages, and 0 units give 1.
		return Mathf.Max(1, (mReg.allyPool.GetSize() + ENTRIES_PER_PAGE - 1) / ENTRIES_PER_PAGE);
	}

	private void InitEntries() {
		fontTitle.SetText("Equip " + item.name + " (" + mReg.items.GetItemInfo(item) + ")");
		fontPage.SetText("Page " + pageNo + "/" + GetNoOfPages());
		fontPage.SetPosition(0.31f, 0.915f, -1f);
		// Prev and Next hide at the first and last page, so pageNo stays within 1..GetNoOfPages.
		btnPrev.gameObject.SetActive(pageNo > 1);
		btnNext.gameObject.SetActive(pageNo < GetNoOfPages());
		for (int i = 0; i < ENTRIES_PER_PAGE; i++) {
			int index = (pageNo - 1) * ENTRIES_PER_PAGE + i;
			// Example: page 2, slot 0 shows pool index 12.
			entries[i].Assign(index < mReg.allyPool.GetSize() ? mReg.allyPool.GetChar(index) : null, i, pageNo, item);
		}
	}

	private void Update() {
		if (mouseController.IsButtonReleased() == false) {
			return;
		}
		Vector3 pos = Input.mousePosition;
		if (btnBack.HitTest(pos)) {
			gameObject.SetActive(false);
			callInputHandler(0);
			return;
		}
		// && binds tighter than ||, so each page button counts only while visible.
		if (btnPrev.gameObject.activeSelf && btnPrev.HitTest(pos) || btnNext.gameObject.activeSelf && btnNext.HitTest(pos)) {
			// The direction comes from whether Next was hit; otherwise it was Prev.
			pageNo += btnNext.HitTest(pos) ? 1 : -1;
			InitEntries();
			return;
		}
		for (int i = 0; i < ENTRIES_PER_PAGE; i++) {
			int index = (pageNo - 1) * ENTRIES_PER_PAGE + i;
			// i % COLS_PER_PAGE gives the column and i / COLS_PER_PAGE the row, matching the cell
			// layout.
			float x = ItemAssignEntry.START_X + i % ItemAssignEntry.COLS_PER_PAGE * ItemAssignEntry.COL_WIDTH;
			float y = ItemAssignEntry.START_Y + i / ItemAssignEntry.COLS_PER_PAGE * ItemAssignEntry.ROW_HEIGHT;
			// Cells past the pool's end ignore taps.
			if (index < mReg.allyPool.GetSize() && PrefabFactory.IsInside(pos, x, y, ItemAssignEntry.COL_WIDTH, ItemAssignEntry.ROW_HEIGHT)) {
				// only an item still in the inventory can be equipped
				if (mReg.items.GetInventory().Contains(item)) {
					Char chr = mReg.allyPool.GetChar(index);
					mReg.items.AssignItem(chr, item);
					chr.tempMarker = true;
					// Rebuilds the page so the cells reflect the new equipment and the tick.
					InitEntries();
				}
				// The tap is consumed even when nothing was equipped.
				return;
			}
		}
	}
}
