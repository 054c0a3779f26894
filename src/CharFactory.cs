/// <summary>
/// Creates units from the class table.
/// </summary>
public static class CharFactory {
	/// <summary>
	/// Ordered by classId: GetCharClassSpecification returns the entry at position classId, so
	/// reordering entries changes which class every stored id refers to. Archer is the only entry
	/// given no skill ids.
	/// </summary>
	private static readonly CharClassSpecification[] CLASSES = {
		new CharClassSpecification("Warrior", "ch_warrior.png", 0, 30, 5, 8, 2, 4, 4, (int)SPM.RANGETYPE.adjacent, (int)Battle.ATKTYPE.PHYSICAL, 100,
			SPM.ID.KNOCKOUT_STRIKE, SPM.ID.SWIPHT_STRIKE, SPM.ID.INTERVENTION),
		new CharClassSpecification("Archer", "ch_archer.png", 1, 22, 3, 7, 2, 2, 4, (int)SPM.RANGETYPE.far, (int)Battle.ATKTYPE.PHYSICAL, 110),
		new CharClassSpecification("Mage", "ch_mage.png", 2, 18, 3, 9, 2, 1, 3, (int)SPM.RANGETYPE.near, (int)Battle.ATKTYPE.MAGIC, 130,
			SPM.ID.FAN_OF_FLAMES, SPM.ID.WARP, SPM.ID.DOMINATE),
		new CharClassSpecification("Priest", "ch_priest.png", 3, 20, 3, 5, 1, 2, 3, (int)SPM.RANGETYPE.near, (int)Battle.ATKTYPE.MAGIC, 130,
			SPM.ID.PURGE, SPM.ID.SANCTIFY, SPM.ID.RESCUE, SPM.ID.SEND_HOME, SPM.ID.CONVERT),
		new CharClassSpecification("Thief", "ch_thief.png", 4, 20, 3, 6, 2, 2, 5, (int)SPM.RANGETYPE.adjacent, (int)Battle.ATKTYPE.PHYSICAL, 90,
			SPM.ID.ITEM_LIFT, SPM.ID.PICK_POCKET, SPM.ID.CONCEAL, SPM.ID.BACKSTAB),
		new CharClassSpecification("Knight", "ch_knight.png", 5, 34, 5, 7, 2, 5, 3, (int)SPM.RANGETYPE.adjacent, (int)Battle.ATKTYPE.PHYSICAL, 150,
			SPM.ID.CALL_UNIT, SPM.ID.EMPLOY, SPM.ID.REPLACE),
	};

	/// <summary>
	/// Looks the class up by its array position. Any classId past the last entry throws
	/// IndexOutOfRangeException; a byte can't be negative.
	/// </summary>
	public static CharClassSpecification GetCharClassSpecification(SystemRegistry reg, byte classId) {
		return CLASSES[classId];
	}

	/// <summary>
	/// flagNewChar starts the unit with full HP; flagDefaultEquipment gives it the class's starting
	/// equipment; focusLvl is the level whose focus points the unit has to spend.
	/// </summary>
	public static Char Create(SystemRegistry reg, bool flagNewChar, byte classId, int lvl, string firstName, string displayName, int x, int y, int faction, bool keyChar, int eliteLvl, bool isSummoned, bool flagDefaultEquipment, int focusLvl) {
		// Builds the unit from its class entry. The setters that follow only adjust that unit, so
		// they can run in any order before equipping.
		Char chr = new Char(reg, GetCharClassSpecification(reg, classId), classId, lvl, firstName, displayName, faction);
		chr.SetXY(x, y);
		chr.SetKeyChar(keyChar);
		chr.SetEliteLvl(eliteLvl);
		chr.SetSummoned(isSummoned);
		chr.focus.SetLvl(focusLvl);
		if (flagDefaultEquipment) {
			// Equipping happens after the focus level is set and before the HP fill below.
			reg.items.EquipDefaultItems(chr);
		}
		if (flagNewChar) {
			// Runs last, so the fill uses GetMaxHP with equipment and focus already applied.
			// Without flagNewChar, HP stays at whatever the constructor set.
			chr.SetHP(chr.GetMaxHP());
		}
		return chr;
	}
}
