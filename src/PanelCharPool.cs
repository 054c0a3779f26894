using UnityEngine;

/// <summary>
/// The army's units, one row each. From the ally camp (MODE_ALLY_CAMP) a tapped unit may be
/// released after a yes/no, or after "Details" its character panels shown. On the battlefield
/// (modes 1 and 2 of the Replace and Call Unit skills, MODE_OUTPOST of an ally outpost) a unit not
/// knocked out is chosen: its first name goes to ManagerAction.allyCallName and its index to the
/// callback.
/// </summary>
public class PanelCharPool : PanelUnitList {
	public const int MODE_ALLY_CAMP = 0;
	public const int MODE_OUTPOST = 3;

	private int mode;
	private Char chosen;
	private Button btnDetails;
	private bool flagDetails;

	public void Show(SystemRegistry reg, GUICallbackDelegate cb, int mode) {
		this.mode = mode;
		if (btnDetails == null) {
			btnDetails = reg.factory.CreateButton(reg, false);
			btnDetails.transform.parent = gameObject.transform;
			btnDetails.SetPosition(0.015f, 0.9f, -1f);
		}
		flagDetails = false;
		btnDetails.SetText("Details");
		btnDetails.gameObject.SetActive(mode == MODE_ALLY_CAMP);
		Open(reg, cb);
	}

	override protected bool ButtonTapped(Vector3 pos) {
		if (mode != MODE_ALLY_CAMP || !btnDetails.HitTest(pos)) {
			return false;
		}
		flagDetails = !flagDetails;
		btnDetails.SetText(flagDetails ? "Pick unit" : "Details");
		return true;
	}

	override protected void Refresh() {
		CharPool pool = mReg.allyPool;
		SetHeader(mode == MODE_ALLY_CAMP ? "Units" : "Choose a unit", pool.GetSize() + "/" + pool.GetMaxSize(), "No units.");
		for (int i = 0; i < pool.GetSize(); i++) {
			Char chr = pool.GetChar(i);
			AddRow(chr.GetClassId(), chr.GetLvl(), chr.GetDisplayName() + (chr.GetTurnsStillKnockedOut() > 0 ? " (knocked out)" : ""), chr.GetEliteLvl(), -1);
		}
	}

	override protected void RowChosen(int index) {
		if (mode == MODE_ALLY_CAMP) {
			chosen = mReg.allyPool.GetChar(index);
			if (flagDetails) {
				mReg.game.scrollListCamera.SetActive(false);
				gameObject.SetActive(false);
				mReg.game.ShowCharacterPanels(chosen, delegate(int result) { Show(mReg, callInputHandler, mode); });
				return;
			}
			mReg.game.dlgYesNo.Show(mReg, "Release", "Release " + chosen.GetDisplayName() + "? The unit leaves your army for good.", CallbackRelease);
		} else if (mReg.allyPool.GetChar(index).GetTurnsStillKnockedOut() <= 0) {
			mReg.action.allyCallName = mReg.allyPool.GetChar(index).GetFirstName();
			ReturnResult(index);
		}
	}

	private void CallbackRelease(int yesNo) {
		if (yesNo == DlgYesNo.YES) {
			mReg.allyPool.Remove(chosen);
			Refresh();
		}
	}
}
