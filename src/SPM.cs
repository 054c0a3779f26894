/*
 * Maps a skill id to its display text, its targeting types and its battlefield effect, reading the
 * parallel tables NAMES, TEXTS and TYPES by id, so their rows must keep the order of the ID enum.
 * Execute reads the unit on the target tile and gathers the units it reaches with GetAffected. It
 * then runs the case for the id through the shared services in mReg, adds the reached units to the
 * user's statistics and passes one line, the skill name and the result text, to
 * mReg.game.SetTextUsedSPM.
 */
using UnityEngine;

/// <summary>
/// A skill (special move): its name, cursor text and its target, range and area types come from a
/// table by id; Execute does what the skill says. A same-faction area is the target's tile and its
/// four neighbours, and it affects only the units of the target's faction there.
/// </summary>
public class SPM {
	private static readonly string[] NAMES = { "Knockout Strike", "Swift Strike", "Intervention", "Fan of Flames", "Warp", "Dominate", "Purge", "Sanctify",
		"Rescue", "Send Home", "Convert", "Item Lift", "Pick Pocket", "Conceal", "Backstab", "Call Unit", "Employ", "Replace" };
	private static readonly string[] TEXTS = { "Strike and knock out", "Strike one tile further", "Take an ally's place, protect it", "Burn the target's group",
		"Swap places", "Take over", "Holy weapon", "Holy weapons for all", "Hide with the allies around", "Back to the pool", "Convert the target's group",
		"Steal an item", "Steal silver", "Hide", "Strike, double from hiding", "Call a unit to an outpost", "Place a unit from the pool", "Let a unit from the pool take over" };
	private const int H = (int)TARGETTYPE.hostile, F = (int)TARGETTYPE.friendly, A = (int)TARGETTYPE.area;
	private const int SELF = (int)RANGETYPE.self, ADJ = (int)RANGETYPE.adjacent, NEAR = (int)RANGETYPE.near, FAR = (int)RANGETYPE.far, LINE = (int)RANGETYPE.line;
	private const int ONE = (int)AOETYPE.single, SAME = (int)AOETYPE.sameFaction, CROSS = (int)AOETYPE.cross;
	// target, range (-1: one tile more than the unit's own), area; by id
	private static readonly int[,] TYPES = { { H, ADJ, ONE }, { H, -1, ONE }, { F, ADJ, ONE }, { H, NEAR, SAME }, { F, FAR, ONE }, { H, LINE, ONE }, { F, SELF, ONE },
		{ F, SELF, SAME }, { F, SELF, CROSS }, { F, NEAR, ONE }, { H, NEAR, SAME }, { H, ADJ, ONE }, { H, ADJ, ONE }, { H, SELF, CROSS }, { H, ADJ, ONE },
		{ F, SELF, ONE }, { A, ADJ, ONE }, { A, ADJ, ONE } };

	private SystemRegistry mReg;
	private int id;

	/// <summary>
	/// id must be 0 to 17, an ID value, because every table is indexed by it directly.
	/// </summary>
	public SPM(SystemRegistry reg, int id) {
		mReg = reg;
		this.id = id;
	}

	public int GetId() {
		return id;
	}

	public string GetName(Char chr) {
		return NAMES[id];
	}

	public string GetCursorText(Char chr) {
		return TEXTS[id] + " (Lv" + GetSkillLevel(chr) + ")";
	}

	public int GetTargetType() {
		return TYPES[id, 0];
	}

	public int GetRangeType(Char chr) {
		// A -1 range (Swift Strike) becomes one step past the unit's own range type, capped at
		// far: adjacent (1) gives near (2), near gives far (3), and far and line (4) both give
		// far.
		return TYPES[id, 1] >= 0 ? TYPES[id, 1] : Mathf.Min(chr.GetRangeType() + 1, FAR);
	}

	public int GetAoEType(Char chr) {
		return TYPES[id, 2];
	}

	public int GetSkillLevel(Char chr) {
		return chr.focus.GetSkillLevel(id);
	}

	/// <summary>
	/// The units the skill reaches at the target: the target alone, or with its neighbours (a
	/// same-faction area keeps those of the target's faction).
	/// </summary>
	private FlexList GetAffected(Char chr, Coord target, Char t) {
		FlexList units = new FlexList();
		foreach (Char c in mReg.charList) {
			int d = c.GetXY().GetDistance(target);
			// && binds tighter than ||, so the target tile's unit always counts. A unit one tile
			// away counts only for a cross area, or for a same-faction area whose target tile
			// holds a unit of that faction, so on an empty tile a same-faction area reaches no
			// one.
			if (d == 0 || d == 1 && GetAoEType(chr) != ONE && (GetAoEType(chr) == CROSS || t != null && c.GetFaction() == t.GetFaction())) {
				units.Add(c);
			}
		}
		return units;
	}

	/// <summary>
	/// Returns whatever mReg.game.textUsedSPM holds after the attack, so a strike's result text
	/// comes from the attack call.
	/// </summary>
	private string Strike(Char chr, Char t, int atk) {
		mReg.ce.Attack(chr, t, atk, chr.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chr));
		return mReg.game.textUsedSPM.GetText();
	}

	private void Swap(Char chr, Char t) {
		// chr's tile is saved first because the next call moves chr onto t's tile.
		Coord c = chr.GetXY();
		mReg.ce.SetPosition(chr, t.GetX(), t.GetY());
		mReg.ce.SetPosition(t, c.GetX(), c.GetY());
	}

	/// <summary>
	/// Uses the skill on the target tile; the text over the battlefield tells what happened. Thief
	/// skills leave the thief hidden; durations (knock-out turns, buffs) grow with the skill level.
	/// </summary>
	public void Execute(Char chr, Coord target) {
		// Null on an empty tile; the cases that read t need a unit there, while Employ and Replace
		// act only when it is null.
		Char t = mReg.charList.Get(target);
		int lvl = GetSkillLevel(chr);
		FlexList units = GetAffected(chr, target, t);
		// Most cases append to the target's name; the area and summon cases replace it.
		string text = t == null ? string.Empty : t.GetDisplayName();
		Char u = null;
		switch ((ID)id) {
			case ID.KNOCKOUT_STRIKE:
				// Knock-out turns equal the skill level and are set before the strike; the suffix
				// is added only when the target still has HP after it.
				t.SetTurnsStillKnockedOut(lvl);
				t.SetCharBlockedForThisTurn();
				text = Strike(chr, t, chr.GetAtk()) + (t.GetHP() > 0 ? ", knocked out" : "");
				break;
			case ID.SWIPHT_STRIKE:
				text = Strike(chr, t, chr.GetAtk());
				break;
			case ID.BACKSTAB:
				// IsHidden is read before SetHidden, so only a user who was already hidden deals
				// double: an atk of 12 gives 24 from hiding, 12 otherwise.
				text = Strike(chr, t, chr.GetAtk() * (chr.IsHidden() ? 2 : 1));
				chr.SetHidden(true);
				break;
			case ID.ITEM_LIFT:
				// Kept only when every slot has type 0; otherwise the first filled slot is looted
				// and emptied, and the loop stops, so one use takes one item.
				text += " has nothing";
				for (int i = 0; i < t.equipment.Length; i++) {
					if (t.equipment[i].type != 0) {
						text = mReg.objList.Loot(chr, new ChestContent(t.equipment[i].type, t.equipment[i].lvl)) + " from " + t.GetDisplayName();
						t.equipment[i] = new MiniItem();
						break;
					}
				}
				chr.SetHidden(true);
				break;
			case ID.PICK_POCKET:
				// The loot's second value is ten times the target's level, e.g. 40 for a level-4
				// target.
				text = mReg.objList.Loot(chr, new ChestContent(-1, 10 * t.GetLvl())) + " from " + text;
				chr.SetHidden(true);
				break;
			case ID.CONCEAL:
				chr.SetHidden(true);
				text = chr.GetDisplayName() + " hides";
				break;
			case ID.FAN_OF_FLAMES:
				text = string.Empty;
				foreach (Char c in units) {
					// Damage uses the magic attack type and the user's attack, whatever the user's
					// own attack type is.
					Damage dmg = ((EngineCharacter)mReg.ce).GetDamage(chr.GetAtk(), (int)Battle.ATKTYPE.MAGIC, c);
					text += (text.Length > 0 ? "; " : "") + ((EngineCharacter)mReg.ce).Strike(chr, c, dmg, GameConfiguration.SOUND_FIRE, false);
				}
				// Raised once, after every strike; Convert and Dominate raise the same event after
				// they change factions.
				mReg.sm.ProcessEvents(GameEvent.EVT_KILLED);
				break;
			case ID.CONVERT:
				text = "converted:";
				foreach (Char c in units) {
					c.SetFaction(chr.GetFaction());
					text += " " + c.GetDisplayName();
				}
				mReg.sm.ProcessEvents(GameEvent.EVT_KILLED);
				break;
			case ID.DOMINATE:
				// Built before SetFaction, so it still gets the target's old faction; its last
				// value, lvl + 1, is the figure that Purge and Sanctify report as turns.
				mReg.buffList.AddBuff(new Buff(t.GetFirstName(), t.GetFaction(), Buff.ATTRIB_FACTION, chr.GetFaction(), lvl + 1));
				t.SetFaction(chr.GetFaction());
				text += " obeys " + chr.GetDisplayName();
				mReg.sm.ProcessEvents(GameEvent.EVT_KILLED);
				break;
			case ID.WARP:
				Swap(chr, t);
				text += " and " + chr.GetDisplayName() + " swap places";
				break;
			case ID.INTERVENTION:
				Swap(chr, t);
				t.AddCondition(Char.CONDITION_PROTECTED);
				text += " is protected";
				break;
			case ID.RESCUE:
				text = "hidden:";
				foreach (Char c in units) {
					if (c.GetFaction() == chr.GetFaction()) {
						c.SetHidden(true);
						text += " " + c.GetDisplayName();
					}
				}
				break;
			case ID.PURGE:
			case ID.SANCTIFY:
				// Purge passes the user's first name and Sanctify an empty string; at level 2 the
				// text reads "holy weapon for 3 turns".
				mReg.buffList.AddBuff(new Buff(id == (int)ID.PURGE ? chr.GetFirstName() : "", chr.GetFaction(), Buff.ATTRIB_ATKTYPE, (int)Battle.ATKTYPE.HOLY, lvl + 1));
				text = "holy weapon for " + (lvl + 1) + " turns";
				break;
			case ID.SEND_HOME:
				mReg.allyPool.Deactivate(t);
				text += " goes back";
				break;
			case ID.CALL_UNIT:
				u = mReg.allyPool.GetCharByName(mReg.action.allyCallName);
				text = "no free outpost";
				// The called unit goes to the first outpost coordinate that has no unit on it; if
				// all are taken, the text stays "no free outpost".
				foreach (Coord c in mReg.objList.GetCoords(Obj.TYPE_OUTPOST_ALLY)) {
					if (mReg.charList.Get(c) == null) {
						mReg.allyPool.Activate(u, c.GetX(), c.GetY(), true);
						text = u.GetDisplayName() + " comes";
						break;
					}
				}
				break;
			case ID.EMPLOY:
			case ID.REPLACE:
				foreach (Char c in mReg.allyPool) {
					// The u == null test keeps the first match while the loop runs on; Replace
					// then drops that unit for the one named in allyCallName.
					if (u == null && c.GetTurnsStillKnockedOut() <= 0) {
						u = c;	// Employ takes the first unit that is not knocked out
					}
				}
				u = id == (int)ID.EMPLOY ? u : mReg.allyPool.GetCharByName(mReg.action.allyCallName);
				text = "the tile is taken";
				// "the tile is taken" is also the text when no unit could be found.
				if (t == null && u != null) {
					mReg.allyPool.Activate(u, target.GetX(), target.GetY(), false);
					text = u.GetDisplayName() + " comes";
					if (id == (int)ID.REPLACE) {
						// Replace deactivates the user only after the new unit is placed on the
						// target tile.
						mReg.allyPool.Deactivate(chr);
						text += ", " + chr.GetDisplayName() + " leaves";
					}
				}
				break;
		}
		// Counts every unit GetAffected returned, including those the case left unchanged.
		chr.statUnitsAffectedBySkills += units.Count;
		mReg.game.SetTextUsedSPM(GetName(chr) + ": " + text);
	}

	/// <summary>
	/// single is 1: ManagerAction shows a plain attack's or move's target with area type 1.
	/// </summary>
	public enum AOETYPE {
		sameFaction,
		single,
		cross,
	}

	public enum ID {
		KNOCKOUT_STRIKE,
		SWIPHT_STRIKE,
		INTERVENTION,
		FAN_OF_FLAMES,
		WARP,
		DOMINATE,
		PURGE,
		SANCTIFY,
		RESCUE,
		SEND_HOME,
		CONVERT,
		ITEM_LIFT,
		PICK_POCKET,
		CONCEAL,
		BACKSTAB,
		CALL_UNIT,
		EMPLOY,
		REPLACE,
	}

	/// <summary>
	/// Order matters: GetRangeType adds one to a value and caps it at far.
	/// </summary>
	public enum RANGETYPE {
		self,
		adjacent,
		near,
		far,
		line,
	}

	public enum TARGETTYPE {
		hostile,
		friendly,
		area,
	}
}
