/// <summary>
/// The units on the battlefield.
/// </summary>
public class CharList : FlexList {
	private SystemRegistry mReg;

	public CharList(SystemRegistry reg) {
		mReg = reg;
	}

	/// <summary>
	/// The first unit standing on the tile, or null.
	/// </summary>
	public Char Get(Coord pos) {
		if (pos == null) {
			return null;
		}
		foreach (Char chr in items) {
			if (chr.GetXY().Equals(pos)) {
				return chr;
			}
		}
		return null;
	}

	public Char GetCharByIndex(int i) {
		return (Char)items[i];
	}

	/// <summary>
	/// The active allies: units of the Ally faction not summoned by a skill.
	/// </summary>
	public int GetNoOfAllies() {
		int n = 0;
		foreach (Char chr in items) {
			if (chr.IsAlly() && !chr.IsSummoned()) {
				n++;
			}
		}
		return n;
	}

	public int GetNoOfFactionMembers(int faction) {
		int n = 0;
		foreach (Char chr in items) {
			if (chr.GetFaction() == faction) {
				n++;
			}
		}
		return n;
	}

	public bool HasTwoCharsInPosition(Coord pos) {
		int n = 0;
		foreach (Char chr in items) {
			if (chr.GetXY().Equals(pos)) {
				n++;
			}
		}
		return n >= 2;
	}

	/// <summary>
	/// True while a unit still walks.
	/// </summary>
	public bool IsBusy() {
		foreach (Char chr in items) {
			if (chr.IsWalking()) {
				return true;
			}
		}
		return false;
	}
}
