using UnityEngine;

/// <summary>
/// The battle rules around the characters: the unit in action, attacks, adjacency, line of sight
/// and walkable tiles.
/// </summary>
public class EngineCharacter : IEngineCharacter {
	public const int CRITICAL_PER_CENT = 10;
	public const int TURNS_KNOCKED_OUT = 2;

	private SystemRegistry mReg;
	private Char actionChar;
	private Coord actionCharOrigCoord;

	public EngineCharacter(SystemRegistry reg) {
		mReg = reg;
	}

	/// <summary>
	/// Attack less the target's defence (magic and holy weapons halve the defence), at least 1; a
	/// critical hit (CRITICAL_PER_CENT of the strikes) doubles it.
	/// </summary>
	public Damage GetDamage(int atk, int atkType, Char target) {
		Damage dmg = new Damage();
		dmg.amount = Mathf.Max(1, atk - (atkType == (int)Battle.ATKTYPE.PHYSICAL ? target.GetDef() : target.GetDef() / 2));
		dmg.flagCritical = Randomizer.getInt(1, 100) <= CRITICAL_PER_CENT;
		if (dmg.flagCritical) {
			dmg.amount *= 2;
		}
		return dmg;
	}

	public string Strike(Char attacker, Char target, Damage dmg, int effectId, bool retaliation) {
		ScenarioStats stats = mReg.sm.GetCurrentScenarioStats();
		target.SetHP(target.GetHP() - dmg.amount);
		if (retaliation) {
			attacker.statTotalDamageRetaliation += dmg.amount;
		} else {
			attacker.statTotalDamageDirect += dmg.amount;
			attacker.statNoOfAttacks++;
			target.statNoOfTimesAttacked++;
		}
		attacker.statMaxDamage = Mathf.Max(attacker.statMaxDamage, dmg.amount);
		target.statTotalHPLoss += dmg.amount;
		if (attacker.IsAlly()) {
			stats.statAttacks += retaliation ? 0 : 1;
			stats.statDamageDealt += dmg.amount;
		}
		if (target.IsAlly()) {
			stats.statDamageTaken += dmg.amount;
		}
		mReg.effects.Add(effectId, target.GetXY());
		mReg.mgrSound.PlaySound(dmg.flagCritical ? GameConfiguration.SOUND_CRITICAL_BLOOD_SPLATTER : effectId);
		string text = (retaliation ? ", " + attacker.GetDisplayName() + " strikes back " : attacker.GetDisplayName() + " hits " + target.GetDisplayName() + " ")
			+ dmg.amount + (dmg.flagCritical ? " critical" : "");
		if (target.GetHP() <= 0) {
			Defeat(target, attacker);
			text += target.IsPoolCharacter() ? ", knocked out" : ", killed";
		}
		return text;
	}

	/// <summary>
	/// A unit of the ally pool is knocked out and goes back to the pool for some turns; any other
	/// unit dies.
	/// </summary>
	private void Defeat(Char chr, Char killer) {
		killer.statNoOfKills++;
		chr.statNoOfDeaths++;
		chr.SetNoOfTimesDefeated(chr.GetNoOfTimesDefeated() + 1);
		chr.StopWalking();
		mReg.charList.Remove(chr);
		if (chr.IsAlly()) {
			mReg.sm.GetCurrentScenarioStats().statAlliesDefeated++;
		} else {
			mReg.sm.GetCurrentScenarioStats().statEnemiesDefeated++;
		}
		if (chr.IsPoolCharacter()) {
			chr.SetTurnsStillKnockedOut(TURNS_KNOCKED_OUT);
			mReg.allyPool.Add(chr);
		}
		mReg.mgrSound.PlaySound(GameConfiguration.SOUND_DEATH);
	}

	/// <summary>
	/// The target loses HP; if it survives and the attacker stands in its range, it strikes back.
	/// The outcome shows in the text over the battlefield, and a defeat fires the EVT_KILLED events.
	/// Attacking ends the attacker's stealth.
	/// </summary>
	public void Attack(Char attacker, Char target, int atk, int atkType, int effectId) {
		attacker.SetHidden(false);
		string text = Strike(attacker, target, GetDamage(atk, atkType, target), effectId, false);
		if (target.GetHP() > 0 && CanAttack(target, attacker)) {
			text += Strike(target, attacker, GetDamage(target.GetAtk(), target.GetAtkType(), attacker), EffectFactory.GetWpnRelatedEffectId(target), true);
		}
		mReg.game.SetTextUsedSPM(text);
		if (target.GetHP() <= 0 || attacker.GetHP() <= 0) {
			mReg.sm.ProcessEvents(GameEvent.EVT_KILLED);
		}
	}

	public bool CanAttack(Char attacker, Char target) {
		return target != null && target != attacker && attacker.GetTurnsStillKnockedOut() <= 0 && ActRng.IsInRange(attacker.GetXY(), target.GetXY(), attacker.GetRangeType());
	}

	public Char GetActionChar() {
		return actionChar;
	}

	public Coord GetActionCharOrigCoord() {
		return actionCharOrigCoord;
	}

	/// <summary>
	/// The first unit standing 1 to n tiles from the tile, or null.
	/// </summary>
	public Char GetAdjacentCharacter(Coord pos, int n) {
		foreach (Char chr in mReg.charList) {
			int d = chr.GetXY().GetDistance(pos);
			if (d >= 1 && d <= n) {
				return chr;
			}
		}
		return null;
	}

	public Char GetCharacterCursored() {
		return mReg.charList.Get(mReg.cursor.GetXY());
	}

	/// <summary>
	/// No blocked tile, pillar or unit between the two tiles of a row or column.
	/// </summary>
	public bool IsFreeLineOfSight(Coord from, Coord to) {
		int dx = System.Math.Sign(to.GetX() - from.GetX());
		int dy = System.Math.Sign(to.GetY() - from.GetY());
		for (Coord c = new Coord(from.GetX() + dx, from.GetY() + dy); !c.Equals(to); c = new Coord(c.GetX() + dx, c.GetY() + dy)) {
			if (!IsWalkable(c.GetX(), c.GetY()) || mReg.objList.IsPillar(c.GetX(), c.GetY()) || mReg.charList.Get(c) != null) {
				return false;
			}
		}
		return true;
	}

	public bool IsWalkable(int x, int y) {
		return mReg.tileGrid.IsWalkable(x, y);
	}

	/// <summary>
	/// "@Name" in a text becomes the display name of the unit with that first name.
	/// </summary>
	public string ReplaceCharNames(string text) {
		foreach (Char chr in mReg.charList) {
			text = text.Replace("@" + chr.GetFirstName(), chr.GetDisplayName());
		}
		return text;
	}

	/// <summary>
	/// The unit the user acts with; its tile now is where a cancel puts it back.
	/// </summary>
	public void SetActionChar(Char chr) {
		actionChar = chr;
		if (chr != null) {
			actionCharOrigCoord = chr.GetXY();
		}
	}

	public void SetPosition(Char chr, int x, int y) {
		chr.StopWalking();
		chr.SetXY(x, y);
	}
}
