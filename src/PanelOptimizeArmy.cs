/*
 * Show runs Optimize at once, so the changes are applied when the panel opens, not when OK is
 * tapped. The result text goes into a font drawn by the scroll list camera, whose list height is
 * set from that text. Optimize snapshots each pool unit's four equipment slots, lets the item
 * manager re-equip the pool, compares each slot against the snapshot, then spends the unit's focus
 * points.
 */
using UnityEngine;

/// <summary>
/// The team check: equips the inventory's best items on the units, spends their focus points
/// (always on the lowest focus element) and lists what changed, a line a unit, on the scroll list
/// camera. OK returns through the callback.
/// </summary>
public class PanelOptimizeArmy : MonoBehaviour {
	private SystemRegistry mReg;
	private GUICallbackDelegate callInputHandler;
	protected MouseController mouseController = new MouseController();
	private bool flagInitialized;

	private FontBasic fontChanges;
	private Button btnOk;

	public void Show(SystemRegistry reg, GUICallbackDelegate cb) {
		mReg = reg;
		callInputHandler = cb;
		if (flagInitialized == false) {
			CreateEntries();
			flagInitialized = true;
		}
		string changes = Optimize();
		// An empty result means nothing changed; otherwise Substring(1) drops the leading "^".
		fontChanges.SetText(changes.Length == 0 ? "Nothing to change: the team is prepared." : changes.Substring(1), 0.95f, 0.01f);
		gameObject.SetActive(true);
		// The height is set after the text, so the scroll range fits what is shown.
		mReg.game.scrollListCamera.SetListHeight(fontChanges.GetHeightInScreenSpace());
		mReg.game.scrollListCamera.SetActive(true);
		mouseController.Reset();
	}

	private void CreateEntries() {
		mReg.factory.CreateBackground(mReg, mReg.game.orthoCamera, gameObject.transform);
		FontBasic fontTitle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1.2f);
		fontTitle.transform.parent = gameObject.transform;
		fontTitle.SetText("Team Check");
		fontTitle.SetPosition(0.015f, 0.04f, -1f);
		// Drawn by the scroll list camera, unlike the title, so only this text scrolls.
		fontChanges = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(), 0.9f);
		fontChanges.transform.parent = gameObject.transform;
		fontChanges.SetPosition(0.025f, 0f, -1f);
		btnOk = mReg.factory.CreateButton(mReg, gameObject.transform, "OK", 0.86f, 0.9f);
	}

	/// <summary>
	/// Returns a "^"-led line for each unit that changed: its new items and the focus raised.
	/// </summary>
	private string Optimize() {
		CharPool pool = mReg.allyPool;
		// Four slots per unit: slot s of unit c is stored at c * 4 + s, so unit 2, slot 1 is index
		// 9.
		MiniItem[] before = new MiniItem[pool.GetSize() * 4];
		for (int i = 0; i < before.Length; i++) {
			MiniItem m = pool.GetChar(i / 4).equipment[i % 4];
			// Copied field by field, so the comparison below sees the values from before
			// OptimizeEquipment.
			before[i] = new MiniItem { type = m.type, lvl = m.lvl };
		}
		mReg.items.OptimizeEquipment(pool);
		string changes = string.Empty;
		for (int c = 0; c < pool.GetSize(); c++) {
			Char chr = pool.GetChar(c);
			string line = string.Empty;
			for (int slot = 0; slot < 4; slot++) {
				MiniItem m = chr.equipment[slot];
				if (m.type != before[c * 4 + slot].type || m.lvl != before[c * 4 + slot].lvl) {
					// A changed slot is listed by the name of the item now equipped there.
					line += ", " + mReg.items.GetEquippedItem(chr, slot).name;
				}
			}
			string focus = string.Empty;
			while (chr.focus.GetPoints() > 0) {
				// The strict < keeps the first of equal levels: levels 2, 1, 1 pick element 1.
				int lowest = 0;
				for (int e = 1; e < chr.focus.GetNoOfElements(); e++) {
					if (chr.focus.GetLevel(e) < chr.focus.GetLevel(lowest)) {
						lowest = e;
					}
				}
				// Stops when a raise fails, so the loop can't spin forever while points remain.
				if (chr.focus.Raise(lowest) == false) {
					break;
				}
				focus += ", " + PanelCharacterStats.GetFocusElementName(chr, lowest);
			}
			if (focus.Length > 0) {
				// Substring(2) drops the leading ", "; the same applies to the whole line below.
				line += ", focus " + focus.Substring(2);
			}
			if (line.Length > 0) {
				// Example line: "^Ann: Sword, focus HP, Attack".
				changes += "^" + chr.GetDisplayName() + ": " + line.Substring(2);
			}
		}
		return changes;
	}

	private void Update() {
		// Only OK closes the panel.
		if (mouseController.IsButtonReleased() && btnOk.HitTest(Input.mousePosition)) {
			gameObject.SetActive(false);
			mReg.game.scrollListCamera.SetActive(false);
			callInputHandler(0);
		}
	}
}
