/*
 * Shows a column of tappable buttons and reports the tapped index through the callback given to
 * Show. The first Show builds the items from the texts a subclass adds in AddMenuItems; each text
 * gets a button sprite and a font at the same index in buttonList and fontList. Update hit-tests
 * the buttons on a released press, and ResetMenuItems empties the lists so the next Show builds
 * them again.
 */
using UnityEngine;
using System;

/// <summary>
/// A vertical list of menu buttons. Subclasses add their items; a tap on an item hides the menu
/// and returns the item's index through the callback.
/// </summary>
public class Menu : MonoBehaviour {
	protected const String IMG_MENU_BUTTON = "btn_menu.png";
	protected int[] FRAME_SEQUENCE_TOUCHED = { 1 };
	protected int[] FRAME_SEQUENCE_NOT_TOUCHED = { 0 };

	protected SystemRegistry mReg;
	protected float startPosY = 0.13f;
	protected float buttonDistanceY = 0.14f;
	protected FlexList textList = new FlexList();
	protected FlexList buttonList = new FlexList();
	protected FlexList fontList = new FlexList();
	protected MouseController mouseController = new MouseController();
	protected GUICallbackDelegate callInputHandler;

	virtual protected void AddMenuItems() {
	}

	protected void AddMenuItem(String text) {
		textList.Add(text);
	}

	/// <summary>
	/// Removes every item, so the next Show adds them anew.
	/// </summary>
	protected void ResetMenuItems() {
		// buttonList and fontList share indices, so one loop destroys each button together with
		// its label.
		for (int i = 0; i < buttonList.Count; i++) {
			((ScreenSprite)buttonList[i]).Destroy();
			((FontBasic)fontList[i]).Destroy();
		}
		textList.Clear();
		buttonList.Clear();
		fontList.Clear();
	}

	virtual public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		// The items are built only while textList is empty, so reopening the menu reuses its
		// buttons.
		if (textList.Count == 0) {
			AddMenuItems();
			CreateMenuItems();
		}
		gameObject.SetActive(true);
		mouseController.Reset();
		callInputHandler = callbackFunction;
	}

	private void CreateMenuItems() {
		Camera cam = mReg.game.orthoCamera;
		for (int i = 0; i < textList.Count; i++) {
			ScreenSprite button = mReg.factory.CreateScreenSprite(mReg, cam, 1, 2, IMG_MENU_BUTTON);
			button.transform.parent = gameObject.transform;
			button.name = "Button " + i;
			button.SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
			// Each button sits buttonDistanceY below the one before; with the defaults, item 2
			// starts at 0.13 + 0.14 * 2 = 0.41.
			float posY = startPosY + buttonDistanceY * i;
			button.SetPosition(button.GetCenterX(), posY, 0);

			FontBasic font = mReg.factory.CreateScreenFont(mReg, cam, 1f);
			font.transform.parent = gameObject.transform;
			font.SetText((String)textList[i]);
			// Half the height difference centres the label vertically on its button.
			font.SetPosition(font.GetCenterX(), posY + (button.GetHeightInScreenSpace() - font.GetHeightInScreenSpace()) / 2, -0.5f);

			buttonList.Add(button);
			fontList.Add(font);
		}
	}

	private void Update() {
		// a message box on top takes the input
		if (mReg.game.flagMainUpdateBlocked) {
			return;
		}
		if (mouseController.IsButtonReleased()) {
			for (int i = 0; i < buttonList.Count; i++) {
				if (((ScreenSprite)buttonList[i]).HitTest(Input.mousePosition)) {
					ReturnResult(i);
					return;
				}
			}
		}
	}

	protected void ReturnResult(int result) {
		// The menu is hidden before the callback, so a Show called from inside the callback leaves
		// it visible.
		gameObject.SetActive(false);
		callInputHandler(result);
	}
}
