using UnityEngine;

/// <summary>
/// The army's units, one row each. From the ally camp (MODE_ALLY_CAMP) a tapped unit may be
/// released after a yes/no.
/// </summary>
public class PanelCharPool : PanelUnitList {
	public const int MODE_ALLY_CAMP = 0;

	private int mode;
	private Char chosen;

	public void Show(SystemRegistry reg, GUICallbackDelegate cb, int mode) {
		this.mode = mode;
		Open(reg, cb);
	}

	override protected void Refresh() {
		CharPool pool = mReg.allyPool;
		SetHeader("Units", pool.GetSize() + "/" + pool.GetMaxSize(), "No units.");
		for (int i = 0; i < pool.GetSize(); i++) {
			Char chr = pool.GetChar(i);
			AddRow(chr.GetClassId(), chr.GetLvl(), chr.GetDisplayName(), chr.GetEliteLvl(), -1);
		}
	}

	override protected void RowChosen(int index) {
		if (mode == MODE_ALLY_CAMP) {
			chosen = mReg.allyPool.GetChar(index);
			mReg.game.dlgYesNo.Show(mReg, "Release", "Release " + chosen.GetDisplayName() + "? The unit leaves your army for good.", CallbackRelease);
		}
	}

	private void CallbackRelease(int yesNo) {
		if (yesNo == DlgYesNo.YES) {
			mReg.allyPool.Remove(chosen);
			Refresh();
		}
	}
}
