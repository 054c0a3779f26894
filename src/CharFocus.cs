using System.IO;

/// <summary>
/// A unit's focus: every level above 1 brings a point, and a point raises one focus element (an
/// attribute or one of the class's skills) by a level, up to MAX_LVL. Skill levels are the focus
/// levels of the skills.
/// </summary>
public class CharFocus {
	public const int HP = 0;
	public const int ATK = 1;
	public const int DEF = 2;
	public const int NO_OF_ATTRIBUTES = 3;
	public const int MAX_LVL = 3;
	private static readonly int[] ATTRIBUTE_BONUS = { 5, 2, 1 };

	private CharClassSpecification spec;
	private int[] levels;	// attributes first, then the class's skills; each starts at 1
	private int charLvl = 1;

	public CharFocus(CharClassSpecification spec) {
		this.spec = spec;
		levels = new int[NO_OF_ATTRIBUTES + spec.skills.Length];
		for (int i = 0; i < levels.Length; i++) {
			levels[i] = 1;
		}
	}

	public void SetLvl(int lvl) {
		charLvl = lvl;
	}

	public int GetNoOfElements() {
		return levels.Length;
	}

	public int GetLevel(int element) {
		return levels[element];
	}

	/// <summary>
	/// The level of a skill, 0 when the class does not have it.
	/// </summary>
	public int GetSkillLevel(int spmId) {
		int i = System.Array.IndexOf(spec.skills, spmId);
		return i < 0 ? 0 : levels[NO_OF_ATTRIBUTES + i];
	}

	public int GetAttributeBonus(int attribute) {
		return (levels[attribute] - 1) * ATTRIBUTE_BONUS[attribute];
	}

	/// <summary>
	/// Points not yet spent: one per level above 1, less the levels raised.
	/// </summary>
	public int GetPoints() {
		int spent = 0;
		foreach (int l in levels) {
			spent += l - 1;
		}
		return System.Math.Max(0, charLvl - 1 - spent);
	}

	/// <summary>
	/// Spends a point on an element; false when no point is left or the element is at its maximum.
	/// </summary>
	public bool Raise(int element) {
		if (GetPoints() <= 0 || levels[element] >= MAX_LVL) {
			return false;
		}
		levels[element]++;
		return true;
	}

	public void WriteFocusLevels(BinaryWriter bw) {
		bw.Write(levels.Length);
		foreach (int l in levels) {
			bw.Write(l);
		}
	}

	public void ReadFocusLevels(Char chr, BinaryReader br) {
		int n = br.ReadInt32();
		for (int i = 0; i < n; i++) {
			int l = br.ReadInt32();
			if (i < levels.Length) {
				levels[i] = l;
			}
		}
		charLvl = chr.GetLvl();
	}

	/// <summary>
	/// The focus counts the unit's current level; attribute bonuses are read when needed.
	/// </summary>
	public void ApplyFocusBasedChangesAfterCharReload(Char chr) {
		charLvl = chr.GetLvl();
	}
}
