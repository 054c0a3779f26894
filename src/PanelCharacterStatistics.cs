/*
 * Statistics tab: builds two text columns once, and on each Show lists every label with its
 * matching counter, splitting them between the columns.
 */
using UnityEngine;

/// <summary>
/// A unit's statistics: the stat* counters of Char, in two columns.
/// </summary>
public class PanelCharacterStatistics : PanelCharacter {
	private static readonly string[] LABELS = { "Missions employed", "Kills", "Deaths", "Turns survived", "Tiles moved", "Max damage",
		"Damage dealt", "Retaliation damage", "HP lost", "Outposts conquered", "Pillars conquered", "Silver looted", "Items looted",
		"Chests collected", "Times attacked", "Attacks", "Healing done", "Healing received", "Units affected by skills" };

	private FontBasic[] fontColumns = new FontBasic[2];

	protected override void CreateContent() {
		fontColumns[0] = CreateFont(0.9f, 0.03f, 0.25f);
		fontColumns[1] = CreateFont(0.9f, 0.5f, 0.25f);
	}

	protected override void InitContent() {
		// Must list the counters in the same order as LABELS and have at least as many entries;
		// any shorter and the loop below throws.
		int[] values = { chr.statEmployed, chr.statNoOfKills, chr.statNoOfDeaths, chr.statTurnsSurvived, chr.statMoved, chr.statMaxDamage,
			chr.statTotalDamageDirect, chr.statTotalDamageRetaliation, chr.statTotalHPLoss, chr.statOutpostsConquered, chr.statPillarsConquered,
			chr.statGoldLooted, chr.statItemsLooted, chr.statChestsCollected, chr.statNoOfTimesAttacked, chr.statNoOfAttacks,
			chr.statHealingDone, chr.statHealingReceived, chr.statUnitsAffectedBySkills };
		string[] text = { string.Empty, string.Empty };
		for (int i = 0; i < LABELS.Length; i++) {
			// i * 2 / LABELS.Length picks the column: with 19 labels, i = 0..9 give 0 (9 * 2 / 19
			// = 0) and i = 10..18 give 1 (20 / 19 = 1), so the left column holds ten lines and the
			// right nine.
			text[i * 2 / LABELS.Length] += "^" + LABELS[i] + ": " + values[i];
		}
		// Every entry starts with "^", so Substring(1) drops the leading one. Both columns are
		// never empty while LABELS has at least two entries.
		fontColumns[0].SetText(text[0].Substring(1), 0f, 0.02f);
		fontColumns[1].SetText(text[1].Substring(1), 0f, 0.02f);
	}
}
