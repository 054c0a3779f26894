/// <summary>
/// The units of a team that are not on the battlefield: the player's army (ally pool) or the
/// enemy's reserve. Outposts bring units from the pool onto the battlefield.
/// </summary>
public class CharPool : FlexList {
	public const int DEFAULT_MAX_ACTIVE_FACTION_MEMBERS = 6;

	private SystemRegistry mReg;
	private int team;
	private int maxActiveFactionMembers = DEFAULT_MAX_ACTIVE_FACTION_MEMBERS;
	private int spawnProbability;

	public CharPool(SystemRegistry reg, int team) {
		mReg = reg;
		this.team = team;
	}

	public FlexList GetChars() {
		return this;
	}

	/// <summary>
	/// The rounded average level; 1 for an empty pool.
	/// </summary>
	public int GetAverageLvl() {
		if (items.Count == 0) {
			return 1;
		}
		int sum = 0;
		foreach (Char chr in items) {
			sum += chr.GetLvl();
		}
		return (sum + items.Count / 2) / items.Count;
	}

	/// <summary>
	/// The army's size limit by difficulty: 48 on the two easiest, 36 on the default, 24 on the two
	/// hardest.
	/// </summary>
	public int GetMaxSize() {
		if (GameOptions.difficulty < GameOptions.DIFFICULTY_3) {
			return 48;
		}
		if (GameOptions.difficulty == GameOptions.DIFFICULTY_3) {
			return 36;
		}
		return 24;
	}

	/// <summary>
	/// How many units of the team may stand on the battlefield at once.
	/// </summary>
	public int GetMaxActiveFactionMembers() {
		return maxActiveFactionMembers;
	}

	public void SetMaxActiveFactionMembers(int n) {
		maxActiveFactionMembers = n;
	}

	public int GetSpawnProbability() {
		return spawnProbability;
	}

	public void SetSpawnProbability(int p) {
		spawnProbability = p;
	}

	/// <summary>
	/// A unit of the pool enters the battlefield on the tile, ready to act; it counts as employed.
	/// A summoned unit (called by a skill) does not count among the active allies.
	/// </summary>
	public void Activate(Char chr, int x, int y, bool summoned) {
		Remove(chr);
		chr.SetPoolCharacter(true);
		chr.SetSummoned(summoned);
		chr.SetFinishedTurn(false);
		chr.SetHidden(false);
		chr.SetXY(x, y);
		chr.statEmployed++;
		mReg.sm.GetCurrentScenarioStats().statEmployedAllies++;
		mReg.charList.Add(chr);
	}

	/// <summary>
	/// A unit leaves the battlefield; a unit of the pool goes back to it.
	/// </summary>
	public void Deactivate(Char chr) {
		mReg.charList.Remove(chr);
		if (chr.IsPoolCharacter()) {
			chr.SetSummoned(false);
			Add(chr);
		}
	}

	/// <summary>
	/// Orders the units: 0 by class, 1 by level (highest first), else by name.
	/// </summary>
	public void ApplyCurrentSortAlgorithm(int algo) {
		Sort(delegate(object a, object b) {
			Char c1 = (Char)a, c2 = (Char)b;
			if (algo == 0) {
				return c1.GetClassId() <= c2.GetClassId();
			}
			if (algo == 1) {
				return c1.GetLvl() >= c2.GetLvl();
			}
			return string.CompareOrdinal(c1.GetDisplayName(), c2.GetDisplayName()) <= 0;
		});
	}
}
