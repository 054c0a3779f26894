/*
 * Holds one unit's state and works out its attributes from it. The fixed part comes from a
 * CharClassSpecification. Maximum HP, attack and defence are computed on every call from the class
 * base, level, elite level, focus bonuses and the items the registry gives for the four equipment
 * slots, so nothing cached has to be refreshed when equipment changes. Walking works in two steps:
 * MoveTo stores a path and a start time, then UpdateWalk moves the unit along it and, in the
 * user's turn, reports the end of the walk to the action manager. The silver total is static and
 * so shared by every instance.
 */
using UnityEngine;
using System;

/// <summary>
/// A unit: its class and level, its place on the battlefield, its state in the turn, its equipment,
/// focus and skills, and its statistics. The party's silver is shared by all units.
/// </summary>
public class Char {
	/// <summary>
	/// Team numbers; the ally and enemy tests in this class compare against Faction instead.
	/// </summary>
	public const int TEAM_ALLY = 0;
	public const int TEAM_ENEMY = 1;

	// conditions (bit flags)
	public const byte CONDITION_BEWITCHED = 1;
	/// <summary>
	/// The bits combine: bewitched and protected together give 3.
	/// </summary>
	public const byte CONDITION_PROTECTED = 2;

	public const int EXP_PER_LVL = 100;

	/// <summary>
	/// A single value for the whole program, read and written through the static accessors.
	/// </summary>
	private static int silver;

	private SystemRegistry mReg;
	private CharClassSpecification spec;
	private byte classId;
	private int lvl;
	private int exp;
	private string firstName;
	private string displayName;
	private int faction;
	private bool flagKeyChar;
	private int eliteLvl;
	private bool flagSummoned;
	private bool flagPoolCharacter;
	private int noOfTimesDefeated;
	private byte conditions;

	private int x;
	private int y;
	private bool flagFacingWest;
	private bool flagHidden;
	private FlexList walkPath;	// Coord, the tiles still ahead
	private float walkSpeed;
	/// <summary>
	/// The time of the last step. It is advanced by walkSpeed rather than reset, so a late frame
	/// catches up on the steps it missed.
	/// </summary>
	private float walkStepTime;

	/// <summary>
	/// The raw stored value; GetHP caps it at the current maximum.
	/// </summary>
	private int hp;
	private int mp;
	private int agg;
	private int turnsStillKnockedOut;
	private bool flagFinishedTurn;
	private bool flagActionInvokedFromPool;
	private SPM spmUsed;

	private int aiRole;
	private Coord aiCourierTarget = new Coord(0, 0);
	private Coord aiWaypoint1 = new Coord(0, 0);
	private Coord aiWaypoint2 = new Coord(0, 0);

	/// <summary>
	/// Four slots. Each names an item by type and level, and the item is looked up in the registry
	/// whenever attributes are read.
	/// </summary>
	public MiniItem[] equipment = new MiniItem[] { new MiniItem(), new MiniItem(), new MiniItem(), new MiniItem() };
	public CharFocus focus;
	public int defaultSkill = -1;
	public int pendingHPLoss;
	public bool canLootChest = true;
	public bool tempMarker;

	// statistics
	public int statEmployed;
	public int statNoOfKills;
	public int statNoOfDeaths;
	public int statTurnsSurvived;
	public int statMoved;
	public int statMaxDamage;
	public int statTotalDamageDirect;
	public int statTotalDamageRetaliation;
	public int statTotalHPLoss;
	public int statOutpostsConquered;
	public int statPillarsConquered;
	public int statGoldLooted;
	public int statItemsLooted;
	public int statChestsCollected;
	public int statNoOfTimesAttacked;
	public int statNoOfAttacks;
	public int statHealingDone;
	public int statHealingReceived;
	public int statUnitsAffectedBySkills;
	public int statDamageThisTurn;

	public Char(SystemRegistry reg, CharClassSpecification spec, byte classId, int lvl, string firstName, string displayName, int faction) {
		this.mReg = reg;
		this.spec = spec;
		this.classId = classId;
		this.lvl = lvl;
		this.firstName = firstName;
		this.displayName = displayName;
		this.faction = faction;
		// The focus is built from the same class specification.
		this.focus = new CharFocus(spec);
	}

	//----------------------------------------
	// the party's silver
	//----------------------------------------
	public static int GetSilver() {
		return silver;
	}

	public static void SetSilver(int amount) {
		// Any amount is stored as given.
		silver = amount;
	}

	//----------------------------------------
	// identity
	//----------------------------------------
	public byte GetClassId() {
		return classId;
	}

	public CharClassSpecification GetSpec() {
		return spec;
	}

	public string GetFirstName() {
		return firstName;
	}

	public string GetDisplayName() {
		return displayName;
	}

	public void SetDisplayName(string name) {
		displayName = name;
	}

	public int GetFaction() {
		return faction;
	}

	public void SetFaction(int faction) {
		this.faction = faction;
	}

	public bool IsAlly() {
		return faction == Faction.ALLY;
	}

	public bool IsEnemy() {
		return faction == Faction.ENEMY;
	}

	public bool IsKeyChar() {
		return flagKeyChar;
	}

	public void SetKeyChar(bool flag) {
		flagKeyChar = flag;
	}

	public int GetEliteLvl() {
		return eliteLvl;
	}

	public void SetEliteLvl(int lvl) {
		eliteLvl = lvl;
	}

	public bool IsSummoned() {
		return flagSummoned;
	}

	public void SetSummoned(bool flag) {
		flagSummoned = flag;
	}

	public bool IsPoolCharacter() {
		return flagPoolCharacter;
	}

	public void SetPoolCharacter(bool f) {
		flagPoolCharacter = f;
	}

	public int GetPortraitIndex() {
		return spec.portraitIndex;
	}

	public int GetNoOfTimesDefeated() {
		return noOfTimesDefeated;
	}

	public void SetNoOfTimesDefeated(int n) {
		noOfTimesDefeated = n;
	}

	//----------------------------------------
	// level and experience
	//----------------------------------------
	public int GetLvl() {
		return lvl;
	}

	public int GetExp() {
		return exp;
	}

	public void SetExp(int e) {
		exp = e;
	}

	//----------------------------------------
	// attributes: class base, level, elite level, focus and equipment
	//----------------------------------------
	private int GetEquipmentBonus(Func<Item, int> bonus) {
		int sum = 0;
		for (int i = 0; i < equipment.Length; i++) {
			// A slot for which the registry returns no item adds nothing.
			Item item = mReg.items.GetItem(equipment[i].type, equipment[i].lvl);
			if (item != null) {
				sum += bonus(item);
			}
		}
		return sum;
	}

	public int GetMaxHP() {
		// Example: base 20 with 3 per level at level 4 and elite level 1, with no focus or item
		// bonus, gives 20 + 9 + 5 = 34.
		return spec.hp + spec.hpPerLvl * (lvl - 1) + 5 * eliteLvl + focus.GetAttributeBonus(CharFocus.HP) + GetEquipmentBonus(i => i.hp);
	}

	public int GetAtk() {
		// Each elite level adds 2 attack, compared with 5 HP and 1 defence.
		return spec.atk + spec.atkPerLvl * (lvl - 1) + 2 * eliteLvl + focus.GetAttributeBonus(CharFocus.ATK) + GetEquipmentBonus(i => i.atk);
	}

	public int GetDef() {
		// Defence rises by one for every two levels through integer division: level 4 adds 1,
		// level 5 adds 2.
		return spec.def + (lvl - 1) / 2 + eliteLvl + focus.GetAttributeBonus(CharFocus.DEF) + GetEquipmentBonus(i => i.def);
	}

	public int GetMovRange() {
		return spec.movRange;
	}

	public int GetRangeType() {
		return spec.rangeType;
	}

	/// <summary>
	/// The attack type of the weapon: a buff or else a holy weapon item overrides the class's type.
	/// </summary>
	public int GetAtkType() {
		// A buff on the attack type comes first, then the first slot in slot order whose item has
		// a non-zero type, then the class.
		Buff buff = mReg.buffList.Get(this, Buff.ATTRIB_ATKTYPE);
		if (buff != null) {
			return buff.amount;
		}
		for (int i = 0; i < equipment.Length; i++) {
			Item item = mReg.items.GetItem(equipment[i].type, equipment[i].lvl);
			if (item != null && item.atkType != 0) {
				return item.atkType;
			}
		}
		return spec.atkType;
	}

	/// <summary>
	/// HP stays between 0 and the maximum: the value set is capped when read, since a reload sets HP
	/// before the focus levels that raise the maximum.
	/// </summary>
	public int GetHP() {
		// Example: HP set to 50 with a maximum of 36 reads as 36, and reads higher only once the
		// maximum grows.
		return Mathf.Min(hp, GetMaxHP());
	}

	public void SetHP(int hp) {
		// Negative values become 0; the upper bound is applied only when the value is read.
		this.hp = Mathf.Max(hp, 0);
	}

	public int GetMP() {
		return mp;
	}

	public void SetMP(int mp) {
		this.mp = mp;
	}

	public int GetAgg() {
		return agg;
	}

	public void SetAgg(int a) {
		agg = a;
	}

	//----------------------------------------
	// conditions
	//----------------------------------------
	public byte GetConditions() {
		return conditions;
	}

	public void AddCondition(byte c) {
		conditions |= c;
	}

	public void RemoveCondition(byte c) {
		// The complement is cast back to byte, so only the given bits are cleared.
		conditions &= (byte)~c;
	}

	public bool IsBewitched() {
		return (conditions & CONDITION_BEWITCHED) != 0;
	}

	public bool IsHidden() {
		return flagHidden;
	}

	public void SetHidden(bool f) {
		flagHidden = f;
	}

	public bool IsHiddenOrProtected() {
		// Protected here means the condition bit; hidden is the separate flag.
		return flagHidden || (conditions & CONDITION_PROTECTED) != 0;
	}

	public int GetTurnsStillKnockedOut() {
		return turnsStillKnockedOut;
	}

	public void SetTurnsStillKnockedOut(int t) {
		turnsStillKnockedOut = t;
	}

	//----------------------------------------
	// position
	//----------------------------------------
	public int GetX() {
		return x;
	}

	public int GetY() {
		return y;
	}

	public Coord GetXY() {
		// Returns a new Coord on each call.
		return new Coord(x, y);
	}

	public void SetXY(int x, int y) {
		this.x = x;
		this.y = y;
	}

	public bool IsFacingWest() {
		return flagFacingWest;
	}

	public void FaceWest(bool flag) {
		flagFacingWest = flag;
	}

	/// <summary>
	/// Walks to the target along a shortest way over the given tiles, a tile every speed seconds.
	/// </summary>
	public void MoveTo(Coord target, float speed, CoordList movCoords) {
		// The path comes from the registry's mat over the allowed tiles. The clock starts now, so
		// the first step happens speed seconds later.
		walkPath = mReg.mat.GetPath(GetXY(), target, movCoords);
		walkSpeed = speed;
		walkStepTime = Time.time;
	}

	public bool IsWalking() {
		return walkPath != null;
	}

	/// <summary>
	/// Called every frame: steps on when the time has come (at once in hurry-up mode); at the end of
	/// the way a unit of the user's turn reports to ManagerAction.CallbackMoved.
	/// </summary>
	public void UpdateWalk() {
		// The loop may take several steps in one frame when time has run ahead, and in hurry-up
		// mode it takes every remaining step at once.
		while (walkPath != null && (Time.time - walkStepTime >= walkSpeed || mReg.game.IsHurryUp())) {
			Coord c = (Coord)walkPath[0];
			walkPath.RemoveAt(0);
			// The flag is set only when stepping to a lower x; a step within the same column
			// clears it.
			FaceWest(c.GetX() < x);
			SetXY(c.GetX(), c.GetY());
			walkStepTime += walkSpeed;
			// The path is cleared before the callback, so IsWalking already returns false when
			// CallbackMoved runs.
			if (walkPath.Count == 0) {
				walkPath = null;
				if (mReg.game.IsUserTurn()) {
					mReg.action.CallbackMoved(this);
				}
			}
		}
	}

	public void StopWalking() {
		// The unit stays on the tile it last reached.
		walkPath = null;
	}

	//----------------------------------------
	// turn
	//----------------------------------------
	public bool HasFinishedTurn() {
		return flagFinishedTurn;
	}

	public void SetFinishedTurn(bool f) {
		flagFinishedTurn = f;
	}

	/// <summary>
	/// The unit has acted and can do nothing more this turn.
	/// </summary>
	public void SetCharBlockedForThisTurn() {
		// Has the same effect as SetFinishedTurn(true).
		flagFinishedTurn = true;
	}

	public bool IsActionInvokedFromPool() {
		return flagActionInvokedFromPool;
	}

	public void SetActionInvokedFromPool(bool f) {
		flagActionInvokedFromPool = f;
	}

	//----------------------------------------
	// skills
	//----------------------------------------
	public SPM GetSPMUsed() {
		return spmUsed;
	}

	public void SetSPMUsed(SPM spm) {
		spmUsed = spm;
	}

	public bool CanUseSPM(int spmId) {
		// A linear search of the class's skill ids; the unit's own state plays no part.
		return Array.IndexOf(spec.skills, spmId) >= 0;
	}

	//----------------------------------------
	// computer player
	//----------------------------------------
	public int GetAIRole() {
		return aiRole;
	}

	public void SetAIRole(int r) {
		aiRole = r;
	}

	public Coord GetAICourierTarget() {
		return aiCourierTarget;
	}

	public void SetAICourierTarget(Coord c) {
		aiCourierTarget = c;
	}

	public Coord GetAIWaypoint1() {
		return aiWaypoint1;
	}

	/// <summary>
	/// The waypoints and the courier target stay at (0, 0) until they are set.
	/// </summary>
	public void SetAIWaypoint1(Coord c) {
		aiWaypoint1 = c;
	}

	public Coord GetAIWaypoint2() {
		return aiWaypoint2;
	}

	public void SetAIWaypoint2(Coord c) {
		aiWaypoint2 = c;
	}
}
