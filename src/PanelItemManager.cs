/*
 * Shop screen. The buy catalogue itemsForSale is built once, with one item per type and level;
 * sell mode reads the live inventory each time. Show starts in buy mode and sets
 * isScrollListInputActive. InitEntries refreshes the title, silver total and list after every mode
 * switch or trade. ReturnResult hides the panel and the scroll list camera and clears the flag
 * before the callback.
 */
using UnityEngine;

/// <summary>
/// The item merchant: buy mode lists the item table with prices, sell mode the inventory at
/// GameConfiguration.SELL_PER_CENT; a tap on a row buys or sells it. Back returns through the
/// callback.
/// </summary>
public class PanelItemManager : MonoBehaviour {
	private SystemRegistry mReg;
	private GUICallbackDelegate callInputHandler;
	protected MouseController mouseController = new MouseController();
	private bool flagInitialized;

	private ScrollableItemList list;
	private FlexList itemsForSale = new FlexList();
	/// <summary>
	/// One of ScrollableItemList's SHOP_MODE_ constants; every Show resets it to buy.
	/// </summary>
	private byte shopMode;

	private FontBasic fontTitle;
	private FontBasic fontSilver;
	private Button btnBuy;
	private Button btnSell;
	private Button btnBack;

	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		if (flagInitialized == false) {
			CreateEntries();
			flagInitialized = true;
		}
		shopMode = ScrollableItemList.SHOP_MODE_BUY;
		gameObject.SetActive(true);
		InitEntries();
		mReg.game.isScrollListInputActive = true;
		mouseController.Reset();
		callInputHandler = callbackFunction;
	}

	private void CreateEntries() {
		mReg.factory.CreateBackground(mReg, mReg.game.orthoCamera, gameObject.transform);
		fontTitle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1.2f);
		fontTitle.transform.parent = gameObject.transform;
		fontTitle.SetPosition(0.015f, 0.04f, -1f);
		fontSilver = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1f);
		fontSilver.transform.parent = gameObject.transform;
		fontSilver.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		btnBuy = mReg.factory.CreateButton(mReg, gameObject.transform, "Buy", 0.015f, 0.9f);
		btnSell = mReg.factory.CreateButton(mReg, gameObject.transform, "Sell", 0.16f, 0.9f);
		btnBack = mReg.factory.CreateButton(mReg, gameObject.transform, "Back", 0.86f, 0.9f);
		// Type 0 is skipped and levels run 1..MAX_ITEM_LVL inclusive, so the catalogue holds
		// (GetNoOfItemTypes() - 1) * MAX_ITEM_LVL items.
		for (byte type = 1; type < ManagerItems.GetNoOfItemTypes(); type++) {
			for (byte lvl = 1; lvl <= ManagerItems.MAX_ITEM_LVL; lvl++) {
				itemsForSale.Add(mReg.items.GetItem(type, lvl));
			}
		}
		list = new ScrollableItemList(mReg, gameObject);
	}

	private void InitEntries() {
		fontTitle.SetText(shopMode == ScrollableItemList.SHOP_MODE_BUY ? "Item Merchant - Buy" : "Item Merchant - Sell (" + GameConfiguration.SELL_PER_CENT + "%)");
		fontSilver.SetText("Silver: " + Char.GetSilver());
		// Right-aligns the silver text at 0.015 from the edge. It is placed after SetText because
		// its width changes with the amount.
		fontSilver.SetPosition(1f - fontSilver.GetWidthInScreenSpace() - 0.015f, 0.045f, -1f);
		// The list shown here is the one the tapped index below is applied to.
		list.Show(shopMode == ScrollableItemList.SHOP_MODE_BUY ? itemsForSale : mReg.items.GetInventory(), shopMode, null);
	}

	private void Update() {
		if (mReg.game.isScrollListInputActive == false || mouseController.IsButtonReleased() == false) {
			return;
		}
		if (btnBack.HitTest(Input.mousePosition)) {
			ReturnResult(0);
			return;
		}
		if (btnBuy.HitTest(Input.mousePosition) || btnSell.HitTest(Input.mousePosition)) {
			// Buy is tested first if both report a hit.
			shopMode = btnBuy.HitTest(Input.mousePosition) ? ScrollableItemList.SHOP_MODE_BUY : ScrollableItemList.SHOP_MODE_SELL;
			InitEntries();
			return;
		}
		int i = list.GetTappedIndex();
		// A negative index means no row was tapped.
		if (i < 0) {
			return;
		}
		if (shopMode == ScrollableItemList.SHOP_MODE_BUY) {
			mReg.items.BuyItem((Item)itemsForSale[i]);
		} else {
			// The inventory read here matches the list shown, since InitEntries reruns after every
			// change.
			mReg.items.SellItem((Item)mReg.items.GetInventory()[i]);
		}
		// Refreshes the silver total and the lists after the trade.
		InitEntries();
	}

	private void ReturnResult(int result) {
		gameObject.SetActive(false);
		mReg.game.scrollListCamera.SetActive(false);
		mReg.game.isScrollListInputActive = false;
		callInputHandler(result);
	}
}
