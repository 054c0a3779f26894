/*
 * Heads-up display built once by Init and redrawn every frame, because Update calls Refresh before
 * anything else. The cursor readout, turn number and button visibility therefore follow the game
 * without explicit calls. Button visibility derives from buttonMode, flagHideReplacables and
 * flagMenuOpen; SetButtonMode, HideReplacables and SetActive change these. Taps count only on a
 * mouse release while HUD input is active, during the user's turn and while the game is not busy;
 * the first visible button hit wins.
 */
using UnityEngine;

/// <summary>
/// The battlefield's heads-up display: at the bottom what stands under the cursor (tabChar for a
/// unit, tabNonChar for a tile); in the right column the turn, the chosen action and the buttons:
/// end turn and menu (save, load, options, retreat) in mode 1, back in mode 2, none in mode 0 (the
/// computer's turn).
/// </summary>
public class PanelHud : MonoBehaviour {
	/// <summary>
	/// Indexed by obj.GetType(); index 0 adds nothing to the tile line.
	/// </summary>
	private static readonly string[] OBJECTS = { "", ", ally outpost", ", enemy outpost", ", neutral outpost", ", pillar", ", treasure chest" };

	public GameObject fontSPMText;
	public GameObject tabChar;
	public GameObject tabNonChar;
	public float previousDistance;

	private SystemRegistry mReg;
	private FontBasic fontChar;
	private FontBasic fontTile;
	private FontBasic fontTurn;
	private FontBasic fontSPM;
	private Button btnEndTurn;
	private Button btnBack;
	private Button btnMenu;
	private Button[] menuButtons;	// save, load, options, retreat
	/// <summary>
	/// Starts in mode 1, so end turn and menu show until SetButtonMode says otherwise.
	/// </summary>
	private int buttonMode = 1;
	private bool flagHideReplacables;
	private bool flagMenuOpen;
	private MouseController mouseController = new MouseController();

	private FontBasic NewFont(float x, float y) {
		FontBasic font = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera);
		font.transform.parent = transform;
		font.SetPosition(x, y, -1f);
		return font;
	}

	public void Init(SystemRegistry reg) {
		mReg = reg;
		fontChar = NewFont(0.01f, 0.93f);
		// tabChar and tabNonChar are the two readout fonts, placed at the same spot; Refresh keeps
		// exactly one of them active.
		tabChar = fontChar.gameObject;
		fontTile = NewFont(0.01f, 0.93f);
		fontTile.SetColorMaterial(GameConfiguration.COLOR_HUD);
		tabNonChar = fontTile.gameObject;
		fontTurn = NewFont(0.875f, 0.8f);
		fontSPM = NewFont(0.875f, 0.75f);
		fontSPMText = fontSPM.gameObject;
		// The action line stays hidden until SetSPMInfo shows it.
		fontSPMText.SetActive(false);
		btnEndTurn = mReg.factory.CreateButton(mReg, transform, "End Turn", GameConfiguration.BUTTON_RIGHT_X, 0.1f);
		btnBack = mReg.factory.CreateButton(mReg, transform, "Back", GameConfiguration.BUTTON_RIGHT_X, GameConfiguration.BUTTON_RIGHT_Y);
		// Back and Menu share a position. Refresh never shows both, since Back needs mode 2 and
		// Menu needs mode 1.
		btnMenu = mReg.factory.CreateButton(mReg, transform, "Menu", GameConfiguration.BUTTON_RIGHT_X, GameConfiguration.BUTTON_RIGHT_Y);
		// Save sits where End Turn does; Refresh hides End Turn while the menu is open.
		menuButtons = new Button[] { mReg.factory.CreateButton(mReg, transform, "Save", GameConfiguration.BUTTON_RIGHT_X, 0.1f), mReg.factory.CreateButton(mReg, transform, "Load", GameConfiguration.BUTTON_RIGHT_X, 0.19f), mReg.factory.CreateButton(mReg, transform, "Options", GameConfiguration.BUTTON_RIGHT_X, 0.28f), mReg.factory.CreateButton(mReg, transform, "Retreat", GameConfiguration.BUTTON_RIGHT_X, 0.37f) };
	}

	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
		// Showing or hiding the HUD always closes the menu.
		flagMenuOpen = false;
		mouseController.Reset();
	}

	public void SetButtonMode(int mode) {
		buttonMode = mode;
		flagMenuOpen = false;
		// The action line is kept only in mode 2.
		if (mode != 2) {
			fontSPMText.SetActive(false);
		}
		Refresh();
	}

	public void HideReplacables(bool flag) {
		flagHideReplacables = flag;
		Refresh();
	}

	public void EnforceUpdate() {
		Refresh();
	}

	/// <summary>
	/// The action the selected unit will take: attack or its skill; the cursor shows it at once.
	/// </summary>
	public void SetSPMInfo() {
		Char chr = mReg.ce.GetActionChar();
		// A unit with no skill chosen is shown as a plain attack.
		fontSPM.SetText(chr.GetSPMUsed() == null ? "Attack" : chr.GetSPMUsed().GetName(chr));
		fontSPMText.SetActive(true);
		mReg.game.CheckCursorSwitchRequired();
	}

	private void Refresh() {
		Char chr = mReg.charList.Get(mReg.cursor.GetXY());
		tabChar.SetActive(chr != null);
		tabNonChar.SetActive(chr == null);
		if (chr != null) {
			// Example: "Ann  Knight Lv4  HP 20/34  Atk 7  Def 5  Allies  finished". Each trailing
			// flag appears only when its condition holds.
			fontChar.SetText(chr.GetDisplayName() + "  " + chr.GetSpec().className + " Lv" + chr.GetLvl() + "  HP " + chr.GetHP() + "/" + chr.GetMaxHP()
				+ "  Atk " + chr.GetAtk() + "  Def " + chr.GetDef() + "  " + Faction.GetName(chr.GetFaction()) + (chr.HasFinishedTurn() ? "  finished" : "")
				+ (chr.GetAtkType() == (int)Battle.ATKTYPE.HOLY ? "  holy" : "") + (chr.IsHidden() ? "  hidden" : "") + ((chr.GetConditions() & Char.CONDITION_PROTECTED) != 0 ? "  protected" : "")
				+ (chr.IsBewitched() ? "  bewitched" : "") + (chr.GetTurnsStillKnockedOut() > 0 ? "  knocked out" : ""));
			fontChar.SetColorMaterial(Faction.GetColor(chr.GetFaction()));
		} else {
			Obj obj = mReg.objList.Get(mReg.cursor.GetX(), mReg.cursor.GetY());
			fontTile.SetText("Tile " + mReg.cursor.GetX() + "," + mReg.cursor.GetY() + (mReg.tileGrid.IsWalkable(mReg.cursor.GetX(), mReg.cursor.GetY()) ? ": walkable" : ": blocked")
				+ (obj == null ? "" : OBJECTS[obj.GetType()]));
		}
		fontTurn.SetText("Turn " + mReg.sm.GetTurnNo());
		// mode1 is false in modes 0 and 2, and while replaceable buttons are hidden; then End
		// Turn, Menu and the menu buttons are all hidden.
		bool mode1 = buttonMode == 1 && !flagHideReplacables;
		btnEndTurn.gameObject.SetActive(mode1 && !flagMenuOpen);
		btnMenu.gameObject.SetActive(mode1);
		btnBack.gameObject.SetActive(buttonMode == 2);
		foreach (Button b in menuButtons) {
			b.gameObject.SetActive(mode1 && flagMenuOpen);
		}
	}

	private bool Hit(Button button) {
		// Skips hidden buttons, which matters because Back overlaps Menu and Save overlaps End
		// Turn.
		return button.gameObject.activeSelf && button.HitTest(Input.mousePosition);
	}

	private void Update() {
		Refresh();
		// Refresh runs before this guard, so the display stays current even on the computer's
		// turn.
		if (!mouseController.IsButtonReleased() || !mReg.game.isHudInputActive || !mReg.game.IsUserTurn() || mReg.game.isBusy) {
			return;
		}
		if (Hit(btnBack)) {
			mReg.action.Cancel();
		} else if (Hit(btnEndTurn)) {
			mReg.cmdQueue.EndUserTurn();
		} else if (Hit(btnMenu)) {
			// Toggles the menu; the next Refresh swaps End Turn for the four menu buttons, or
			// back.
			flagMenuOpen = !flagMenuOpen;
		} else if (Hit(menuButtons[0])) {
			mReg.game.MenuActionSave();
		} else if (Hit(menuButtons[1])) {
			mReg.game.MenuActionLoad();
		} else if (Hit(menuButtons[2])) {
			mReg.game.MenuActionOptions();
		} else if (Hit(menuButtons[3])) {
			// Retreat closes the menu before acting; save, load and options leave it open.
			flagMenuOpen = false;
			mReg.game.MenuActionRetreat();
		}
	}
}
