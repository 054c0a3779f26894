using UnityEngine;

/// <summary>
/// A screen with a title, a line at the top right, a back button and a list of unit rows (class
/// image, class, level, name, elite mark, price) on the scroll list camera. The subclass fills the
/// rows in Refresh and handles a tapped row in RowChosen; back returns -1 through the callback.
/// </summary>
public class PanelUnitList : MonoBehaviour {
	const float ROW_HEIGHT = 0.11f;
	const float COL_TEXT = 0.1f;
	const float COL_ELITE = 0.5f;
	const float COL_PRICE = 0.7f;

	protected SystemRegistry mReg;
	protected GUICallbackDelegate callInputHandler;
	protected MouseController mouseController = new MouseController();
	private FontBasic fontTitle;
	private FontBasic fontInfo;
	private FontBasic fontEmpty;
	private Button btnBack;
	private FlexList rowElements = new FlexList();
	private int noOfRows;

	protected void Open(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		callInputHandler = callbackFunction;
		if (btnBack == null) {
			Camera cam = mReg.game.orthoCamera;
			mReg.factory.CreateBackground(mReg, cam, gameObject.transform);
			fontTitle = mReg.factory.CreateScreenFont(mReg, cam, 1f);
			fontTitle.transform.parent = gameObject.transform;
			fontTitle.SetColorMaterial(GameConfiguration.COLOR_TEXT);
			fontInfo = mReg.factory.CreateScreenFont(mReg, cam, 0.9f);
			fontInfo.transform.parent = gameObject.transform;
			fontInfo.SetColorMaterial(GameConfiguration.COLOR_TEXT);
			fontEmpty = mReg.factory.CreateScreenFont(mReg, cam, 0.9f);
			fontEmpty.transform.parent = gameObject.transform;
			btnBack = mReg.factory.CreateButton(mReg, gameObject.transform, "Back", 0.8665f, 0.9f);
		}
		mReg.game.scrollListCamera.SetActive(true);
		Refresh();
		gameObject.SetActive(true);
		mouseController.Reset();
	}

	virtual protected void Refresh() {
	}

	virtual protected void RowChosen(int index) {
	}

	/// <summary>
	/// A subclass's own button; true when the release hit it.
	/// </summary>
	virtual protected bool ButtonTapped(Vector3 pos) {
		return false;
	}

	/// <summary>
	/// Sets the texts at the top and the one an empty list shows, and empties the list.
	/// </summary>
	protected void SetHeader(string title, string info, string emptyText) {
		fontTitle.SetText(title);
		fontTitle.SetPosition(0.015f, 0.025f, -1f);
		fontInfo.SetText(info);
		fontInfo.SetPosition(1f - fontInfo.GetWidthInScreenSpace() - 0.015f, 0.025f, -1f);
		fontEmpty.SetText(emptyText);
		fontEmpty.SetPosition(fontEmpty.GetCenterX(), 0.45f, -1f);
		fontEmpty.SetActive(true);
		for (int i = 0; i < rowElements.Count; i++) {
			Object.Destroy(((Component)rowElements[i]).gameObject);
		}
		rowElements.Clear();
		noOfRows = 0;
		mReg.game.scrollListCamera.SetListHeight(0);
	}

	/// <summary>
	/// Adds a row below the others; a price below 0 shows none.
	/// </summary>
	protected void AddRow(byte classId, int lvl, string name, int eliteLvl, int price) {
		Camera cam = mReg.cameraScroll;
		float y = noOfRows * ROW_HEIGHT;
		CharClassSpecification spec = CharFactory.GetCharClassSpecification(mReg, classId);
		Keep(mReg.factory.CreateScreenSprite(mReg, cam, 1, 1, spec.classImageName, 0.3f)).SetPosition(0.015f, y + 0.005f, -2f);
		FontBasic text = Keep(mReg.factory.CreateScreenFont(mReg, cam, 1f));
		text.SetText(string.Format("{0,-8} Lv.{1,-3} {2}", spec.className, lvl, name));
		text.SetPosition(COL_TEXT, y + 0.04f, -2f);
		if (eliteLvl > 0) {
			Keep(mReg.factory.CreateScreenSprite(mReg, cam, 1, 1, "elite.png", 1f)).SetPosition(COL_ELITE, y + 0.042f, -2f);
		}
		if (price >= 0) {
			Keep(mReg.factory.CreateScreenSprite(mReg, cam, 1, 1, "silver_coins.png", 1f)).SetPosition(COL_PRICE, y + 0.035f, -2f);
			FontBasic fontPrice = Keep(mReg.factory.CreateScreenFont(mReg, cam, 1f));
			fontPrice.SetText(price + string.Empty);
			fontPrice.SetPosition(COL_PRICE + 0.04f, y + 0.04f, -2f);
			fontPrice.SetColorMaterial(MaterialLib.MATERIAL_ORANGE_UPRIGHT);
		}
		noOfRows++;
		fontEmpty.SetActive(false);
		mReg.game.scrollListCamera.SetListHeight(noOfRows * ROW_HEIGHT);
	}

	private T Keep<T>(T element) where T : Component {
		element.transform.parent = gameObject.transform;
		rowElements.Add(element);
		return element;
	}

	private void Update() {
		// a message box on top takes the input
		if (mReg.game.flagMainUpdateBlocked) {
			return;
		}
		if (mouseController.IsButtonReleased()) {
			if (btnBack.HitTest(Input.mousePosition)) {
				ReturnResult(-1);
				return;
			}
			if (ButtonTapped(Input.mousePosition)) {
				return;
			}
			ScrollListCamera scroll = mReg.game.scrollListCamera;
			float y = 1f - Input.mousePosition.y / Screen.height;
			float listY = y - scroll.ToScreenY(0);
			int index = (int)Mathf.Floor(listY / ROW_HEIGHT);
			// a drag scrolls the list; only a tap inside the list's viewport picks a row
			if (!scroll.IsDragActive() && listY >= 0 && index < noOfRows && scroll.IsVisible(listY, 0)) {
				RowChosen(index);
			}
		}
	}

	protected void ReturnResult(int result) {
		mReg.game.scrollListCamera.SetActive(false);
		gameObject.SetActive(false);
		callInputHandler(result);
	}
}
