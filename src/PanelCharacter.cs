/*
 * Base for the character tabs: its shared widgets are built on the first Show and refreshed on
 * every Show, subclasses add theirs in CreateContent and fill them in InitContent. While shown,
 * the panel sets the game's isCharPanelInputActive flag. Update acts only on a mouse release: it
 * checks back first, then the tabs, then hands any other tap to HandleTap. Closing hides the panel
 * and clears the flag before the callback runs, so the callback can open another tab at once.
 */
using UnityEngine;

/// <summary>
/// What the three character panels share: the unit's portrait, name and class line, the tabs that
/// switch between the panels and the back button. A panel returns through its callback with
/// RESULT_BACK or the number of the tab tapped (1 stats, 2 items, 3 statistics).
/// </summary>
public abstract class PanelCharacter : MonoBehaviour {
	public const int RESULT_BACK = 0;
	private static readonly string[] TABS = { "Stats", "Items", "Statistics" };

	protected SystemRegistry mReg;
	protected Char chr;
	protected FontBasic fontName;
	protected MouseController mouseController = new MouseController();
	private GUICallbackDelegate callInputHandler;
	private bool flagInitialized;

	private ScreenSprite spritePortrait;
	private FontBasic fontClass;
	private Button[] tabs = new Button[TABS.Length];
	private Button btnBack;

	public void Show(SystemRegistry reg, Char chr, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		this.chr = chr;
		// The widgets are created once, here rather than in Awake, because they need the registry
		// stored just above; later Shows reuse them.
		if (flagInitialized == false) {
			CreateEntries();
			flagInitialized = true;
		}
		spritePortrait.SetFrameSequence(new int[] { chr.GetPortraitIndex() });
		fontName.SetText(chr.GetDisplayName());
		// Example: "Knight   Level 4   Elite 1"; the elite part is left out when the elite level
		// is 0.
		fontClass.SetText(chr.GetSpec().className + "   Level " + chr.GetLvl() + (chr.GetEliteLvl() > 0 ? "   Elite " + chr.GetEliteLvl() : ""));
		InitContent();
		gameObject.SetActive(true);
		mReg.game.isCharPanelInputActive = true;
		mouseController.Reset();
		callInputHandler = callbackFunction;
	}

	private void CreateEntries() {
		mReg.factory.CreateBackground(mReg, mReg.game.orthoCamera, gameObject.transform);
		spritePortrait = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 7, 7, GetPortraitImage(), 1f);
		spritePortrait.transform.parent = gameObject.transform;
		spritePortrait.SetPosition(0.03f, 0.03f, -1f);
		fontName = CreateFont(1.3f, 0.15f, 0.04f);
		fontClass = CreateFont(1f, 0.15f, 0.11f);
		for (int i = 0; i < TABS.Length; i++) {
			// Tabs sit 0.145 apart: x = 0.015, 0.16 and 0.305.
			tabs[i] = mReg.factory.CreateButton(mReg, gameObject.transform, TABS[i], 0.015f + i * 0.145f, 0.9f);
		}
		btnBack = mReg.factory.CreateButton(mReg, gameObject.transform, "Back", 0.86f, 0.9f);
		CreateContent();
	}

	protected FontBasic CreateFont(float scale, float x, float y) {
		FontBasic font = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, scale);
		font.transform.parent = gameObject.transform;
		font.SetPosition(x, y, -1f);
		return font;
	}

	protected abstract void CreateContent();

	protected abstract void InitContent();

	/// <summary>
	/// A release on the panel outside the tabs and the back button.
	/// </summary>
	protected virtual void HandleTap(Vector3 pos) {
	}

	private static string GetPortraitImage() {
		// A flagPortraits of 0 selects the new portrait sheet; any other value selects the other
		// one.
		return GameOptions.flagPortraits == 0 ? "character_portraits_new.png" : "character_portraits.png";
	}

	public void ResetPortraits() {
		// The sprite exists only after the first Show, so before that this call does nothing.
		if (spritePortrait != null) {
			spritePortrait.ChangeMaterial(mReg.factory.GetMaterial(GetPortraitImage()));
		}
	}

	private void Update() {
		// Both must hold: the flag is off whenever the panel has handed control back, and only a
		// release frame counts as a tap.
		if (mReg.game.isCharPanelInputActive == false || mouseController.IsButtonReleased() == false) {
			return;
		}
		if (btnBack.HitTest(Input.mousePosition)) {
			ReturnResult(RESULT_BACK);
			return;
		}
		for (int i = 0; i < tabs.Length; i++) {
			if (tabs[i].HitTest(Input.mousePosition)) {
				// Tab i returns i + 1, so 0 stays free for RESULT_BACK.
				ReturnResult(i + 1);
				return;
			}
		}
		HandleTap(Input.mousePosition);
	}

	private void ReturnResult(int result) {
		// Hide and release input first, so a panel the callback shows is not hidden or blocked
		// afterwards.
		gameObject.SetActive(false);
		mReg.game.isCharPanelInputActive = false;
		callInputHandler(result);
	}
}
