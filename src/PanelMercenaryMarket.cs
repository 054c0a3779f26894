using UnityEngine;

/// <summary>
/// The campaign's hirable mercs with their prices; a tapped merc is hired after a yes/no when the
/// silver suffices.
/// </summary>
public class PanelMercenaryMarket : PanelUnitList {
	private MercRecord chosen;

	public void Show(SystemRegistry reg, GUICallbackDelegate cb) {
		Open(reg, cb);
	}

	/// <summary>
	/// The class's price for each level and elite level.
	/// </summary>
	public static int GetPrice(SystemRegistry reg, MercRecord rec) {
		return CharFactory.GetCharClassSpecification(reg, rec.classId).price * (rec.lvl + rec.eliteLvl);
	}

	/// <summary>
	/// Moves the merc into the ally pool for its price and off the list; false, changing nothing,
	/// when the silver is short.
	/// </summary>
	public static bool Hire(SystemRegistry reg, CampaignRecord cr, MercRecord rec) {
		int price = GetPrice(reg, rec);
		if (Char.GetSilver() < price) {
			return false;
		}
		Char.SetSilver(Char.GetSilver() - price);
		Char chr = CharFactory.Create(reg, true, rec.classId, rec.lvl, rec.name, rec.displayName, 0, 0, Faction.ALLY, false, rec.eliteLvl, false, true, rec.lvl);
		chr.SetExp(rec.exp);
		reg.allyPool.Add(chr);
		cr.RemoveHirableMerc(rec.name);
		return true;
	}

	override protected void Refresh() {
		FlexList mercs = mReg.game.Cmp().GetHirableMercs();
		SetHeader("Mercenary Market", "Silver: " + Char.GetSilver(), "No mercenaries for hire.");
		foreach (MercRecord rec in mercs) {
			AddRow(rec.classId, rec.lvl, rec.displayName, rec.eliteLvl, GetPrice(mReg, rec));
		}
	}

	override protected void RowChosen(int index) {
		chosen = (MercRecord)mReg.game.Cmp().GetHirableMercs()[index];
		mReg.game.dlgYesNo.Show(mReg, "Hire", "Hire " + chosen.displayName + " for " + GetPrice(mReg, chosen) + " silver?", CallbackHire);
	}

	private void CallbackHire(int yesNo) {
		if (yesNo == DlgYesNo.YES) {
			if (!Hire(mReg, mReg.game.Cmp(), chosen)) {
				mReg.game.ShowMessageBox("Info", "Not enough silver to hire " + chosen.displayName + ".");
			}
			Refresh();
		}
	}
}
