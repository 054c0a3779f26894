using UnityEngine;

/// <summary>
/// The inventory in assign mode: each item with the unit it would improve most ("Obsolete" when
/// none). A tap on an item opens PanelItemAssignment; items equipped there stay in the list marked
/// "Equipped", the items they replaced join it. Back returns through the callback.
/// </summary>
public class PanelItemEquipping : MonoBehaviour {
	private SystemRegistry mReg;
	private GUICallbackDelegate callInputHandler;
	protected MouseController mouseController = new MouseController();
	private bool flagInitialized;

	private ScrollableItemList list;
	private FlexList items = new FlexList();	// Item, the inventory when shown and what joined it
	private Item itemChosen;
	private Char chrPanelCalledFor;
	private Button btnBack;

	public void Show(SystemRegistry reg, Char chr, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		chrPanelCalledFor = chr;
		callInputHandler = callbackFunction;
		if (flagInitialized == false) {
			CreateEntries();
			flagInitialized = true;
		}
		items.Clear();
		foreach (Item item in mReg.items.GetInventory()) {
			item.flagEquipped = false;
			items.Add(item);
		}
		SetVisible(true);
	}

	private void CreateEntries() {
		mReg.factory.CreateBackground(mReg, mReg.game.orthoCamera, gameObject.transform);
		FontBasic fontTitle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1.2f);
		fontTitle.transform.parent = gameObject.transform;
		fontTitle.SetText("Equip Items");
		fontTitle.SetPosition(0.015f, 0.04f, -1f);
		btnBack = mReg.factory.CreateButton(mReg, gameObject.transform, "Back", 0.86f, 0.9f);
		list = new ScrollableItemList(mReg, gameObject);
	}

	private void SetVisible(bool flag) {
		gameObject.SetActive(flag);
		mReg.game.isScrollListInputActive = flag;
		if (flag) {
			list.Show(items, ScrollableItemList.SHOP_MODE_ASSIGN, chrPanelCalledFor);
			mouseController.Reset();
		} else {
			mReg.game.scrollListCamera.SetActive(false);
		}
	}

	private void Update() {
		if (mReg.game.isScrollListInputActive == false || mouseController.IsButtonReleased() == false) {
			return;
		}
		if (btnBack.HitTest(Input.mousePosition)) {
			SetVisible(false);
			callInputHandler(0);
			return;
		}
		int i = list.GetTappedIndex();
		if (i >= 0 && ((Item)items[i]).flagEquipped == false) {
			itemChosen = (Item)items[i];
			SetVisible(false);
			mReg.game.panelItemAssignment.Show(mReg, itemChosen, CallbackAssignment);
		}
	}

	private void CallbackAssignment(int result) {
		itemChosen.flagEquipped = !mReg.items.GetInventory().Contains(itemChosen);
		foreach (Item item in mReg.items.GetInventory()) {
			if (!items.Contains(item)) {
				items.Add(item);
			}
		}
		SetVisible(true);
	}
}
