/*
 * Scripted play sessions and direct skill calls together check what each skill does, the reasons
 * skills are refused, how the unit pool and outposts work, how chests are looted and what ranges
 * and lines of sight allow. Village and Start build a session from a campaign, and Run turns short
 * command strings into taps or raw input. Field builds a bare registry on a small map, and Use
 * fires one skill from a unit at a tile. Each session test chains its steps, so later commands
 * rely on the screen state the earlier ones left.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static BattleTests;
using ID = SPM.ID;

/// <summary>
/// xUnit runs tests in the same collection one after another, so these tests never overlap with
/// others that touch the same shared state.
/// </summary>
[Collection("Shared state")]
public class SkillTests {
	// "Border Village": Aldo 1,3, Mira 2,4, Tam (mage) 1,5, Bern (priest) 2,6, ally outpost 1,7, a chest
	// (50 silver) 3,6; Vex (enemy) 6,5 beside the Mayor (neutral) 6,6. Camp steps may follow the campaign.
	private static PlaySession Village(params string[] commands) {
		return Start("The Border War", commands);
	}

	private static PlaySession Start(string campaign, params string[] commands) {
		PlaySession s = new PlaySession();
		// The campaign string is split on newlines, so a caller can add camp steps after the
		// campaign name, as the second session of SkillsAreRefusedWithTheirReasons does.
		Run(s, ("New Campaign\n" + campaign).Split('\n'));
		Run(s, "T sprite panel_camp.png frame 1", "T sprite map_marker.png", "tap 0.5 0.5", "Skip");
		Run(s, commands);
		return s;
	}

	// "T x" taps what shows x, "Xyz" the text "Xyz"; "ok" closes a message
	private static void Run(PlaySession s, params string[] commands) {
		foreach (string c in commands) {
			// Commands must not be empty, since c[0] is read. For example, "Send Home" taps
			// "\"Send Home\"", "T Cora" taps "Cora", and "cell 1 5" is sent as it is.
			if (c.StartsWith("T ") || char.IsUpper(c[0])) {
				s.Tap(c.StartsWith("T ") ? c.Substring(2) : "\"" + c + "\"");
			} else {
				s.Send(c == "ok" ? "tap 0.5 0.5" : c);
			}
		}
	}

	[Fact]
	public void ASkillPreviewsItsAreaThenHits() {
		// The first tap on 6,5 only shows the skill cursor and its area, and the second tap on the
		// same cell uses the skill. Afterwards Tam is finished and the Mayor next to Vex still has
		// full HP.
		using (PlaySession s = Village("cell 1 5", "cell 4 5", "Fan of Flames", "cell 6 5")) {
			Assert.Contains("cursor 6,5 skill \"Burn the target's group (Lv1)\"", s.Screen);
			Assert.Contains("C+ #*[I* .* ", s.Screen);
			s.Send("cell 6 5");
			Assert.Contains("text \"Fan of Flames: Tam hits Vex ", s.Screen);
			Assert.Contains("Tam (Tam) ally Mage Lv3 HP 24/24 at 4,5 finished", s.Screen);
			Assert.Contains("Mayor) neutral Priest Lv1 HP 20/20", s.Screen);
		}
	}

	[Fact]
	public void SkillsAreRefusedWithTheirReasons() {
		using (PlaySession s = Village("cell 1 5", "cell 3 5", "Dominate", "cell 6 5", "cell 6 5")) {
			Assert.Contains("Free line of sight is required", s.Screen);
			// Each refusal shows a message, so "ok" closes it and "Back" cancels the selection
			// before the next attempt.
			Run(s, "ok", "Back", "cell 2 4", "Wait", "cell 2 6", "Send Home", "cell 2 4", "cell 2 4");
			Assert.Contains("cannot be sent home, unless the 'Send", s.Screen);
			Run(s, "ok", "Convert", "cell 5 6", "cell 6 6", "cell 6 6");
			Assert.Contains("'Convert' cannot be used on allies.", s.Screen);
			Run(s, "ok", "Back", "cell 2 6", "cell 3 6", "Rescue", "cell 3 6");
			Assert.Contains("Stealthed units cannot loot treasure", s.Screen);
			Run(s, "No", "Back", "cell 1 7", "T Cora", "Wait", "cell 1 5", "Warp", "cell 1 7", "cell 1 7");
			Assert.Contains("'Warp' cannot be used on outposts or", s.Screen);
			Run(s, "ok", "Back", "holdcell 1 7", "T Dane", "cell 1 8", "Employ", "cell 2 8", "cell 2 8");
			Assert.Contains("Maximum of active allies reached / (6/6).", s.Screen);
		}
		// Dane's Call Unit at level 2 lets him choose; all skills work on anyone; called units are not active
		using (PlaySession s = Start("The Border War\nT sprite panel_camp.png frame 0\nDetails\nT Dane\ntap 0.9 0.55\nBack\nBack", "Menu", "Options",
			"Friendly Fire - Off", "Friendly Fire - Offense", "T sprite img_options.png", "cell 1 7", "T Dane", "cell 1 8", "Call Unit", "cell 1 8", "T Gale")) {
			Assert.Contains("text \"Call Unit: Gale comes\"", s.Screen);
			Run(s, "cell 1 5", "Dominate", "cell 1 7", "cell 1 7");
			Assert.Contains("'Dominate' cannot be used on / outposts.", s.Screen);
			Run(s, "ok", "Back", "cell 2 6", "Purge", "cell 2 6", "End Turn", "cell 1 3", "cell 4 3", "Intervention", "cell 5 3", "cell 5 3");
			Assert.Contains("Intervention cannot be used on / opponents.", s.Screen);
			Run(s, "ok", "Back", "cell 1 8", "Replace", "cell 2 8", "cell 2 8");
			Assert.Contains("Activation limit reached (6/6).", s.Screen);
			Run(s, "ok", "Back", "cell 2 6", "Sanctify", "cell 2 6");
			Assert.Contains("You decide to keep your superior Holy", s.Screen);
		}
		// the tutorial: Brother Tam converts the Brute, a knight, whose call finds the pool empty
		using (PlaySession s = Start("Tutorial", "cell 1 1", "T Brother Tam", "cell 1 4", "Convert", "cell 1 6", "cell 1 6", "cell 1 1", "T Mira", "Wait", "cell 1 6", "Call Unit", "cell 1 6")) {
			Assert.Contains("Brute (Brute) ally Knight", s.Screen);
			Assert.Contains("No more unit available.", s.Screen);
		}
	}

	[Fact]
	public void OutpostsBringUnitsFromThePoolAndTakeThemBack() {
		using (PlaySession s = Village("cell 1 7")) {
			Assert.Contains("text \"Choose a unit\"", s.Screen);
			s.Tap("Cora");
			// Tapping Cora in the list places her on the outpost tile at once, and "Back" removes
			// her again.
			Assert.Contains("Cora (Cora) ally Thief Lv2 HP 23/23 at 1,7\n", s.Screen);
			Assert.Contains("text \"Item Lift\"", s.Screen);
			s.Tap("text \"Back\"");
			Assert.DoesNotContain("Cora (Cora)", s.Screen);
			Run(s, "cell 1 7", "T Dane", "cell 1 8", "Replace", "cell 2 8", "cell 2 8", "T Edda");
			Assert.Contains("text \"Replace: Edda comes, Dane leaves\"", s.Screen);
			Assert.Contains("Edda (Edda) ally Warrior Lv1 HP 30/30 at 2,8\n", s.Screen);
			Assert.DoesNotContain("Dane (Dane)", s.Screen);
		}
	}

	[Fact]
	public void ChestsAreLootedAndConditionsLast() {
		using (PlaySession s = Village("cell 2 6", "cell 3 6", "Purge", "cell 3 6")) {
			Assert.Contains("text \"Bern finds 50 Silver\"", s.Screen);
			// The pattern fails if any screen line that starts with a row label of 6 still ends in
			// '$' after the chest is taken.
			Assert.DoesNotMatch("\n  6 [^\n]*\\$", s.Screen);
			Run(s, "cell 1 3", "cell 4 3", "Wait", "End Turn", "cell 4 3", "Knockout Strike", "cell 5 3", "cell 5 3");
			Assert.Contains("finished  knocked out\"", s.Screen);
			// Rog's whole line is saved here, so the check after the next End Turn proves that his
			// HP and position did not change.
			string rog = Regex.Match(s.Screen, "Rog \\(Rog\\) enemy Warrior Lv1 HP \\d+/30 at 5,3").Value;
			Assert.NotEqual("", rog);
			Run(s, "cell 3 6");
			Assert.Contains("  holy\"", s.Screen);
			Run(s, "Back", "End Turn");
			Assert.Contains(rog + "\n", s.Screen);
			s.Send("cell 3 6");
			// The "holy" condition is shown for Bern before End Turn and is gone after it.
			Assert.DoesNotContain("  holy\"", s.Screen);
		}
	}

	//----------------------------------------
	// rules
	//----------------------------------------
	private static SystemRegistry Field() {
		SystemRegistry reg = Registry("......", "...#..", "......", "......");
		// The bare registry needs an object list, a command queue and an action manager. Outposts,
		// chests, the turn-end hook and allyCallName all use them.
		reg.objList = new ObjList(reg);
		reg.cmdQueue = new CommandQueue(reg);
		reg.action = new ManagerAction(reg, null);
		return reg;
	}

	private static void Use(SystemRegistry reg, ID id, Char chr, int x, int y) {
		SPMFactory.Create(reg, (int)id).Execute(chr, new Coord(x, y));
	}

	[Fact]
	public void EachSkillDoesWhatItsNameSays() {
		SystemRegistry reg = Field();
		int ally = Faction.ALLY, enemy = Faction.ENEMY;
		Char aldo = Unit(reg, 0, "Aldo", 1, 1, ally);
		Char sid = Unit(reg, 4, "Sid", 2, 1, enemy);
		Char cora = Unit(reg, 4, "Cora", 2, 2, ally);
		Use(reg, ID.KNOCKOUT_STRIKE, aldo, 2, 1);
		// Aldo takes no damage back, and Sid is knocked out for one turn and counted as finished.
		Assert.True(sid.GetHP() < 20 && aldo.GetHP() == 30 && sid.GetTurnsStillKnockedOut() == 1 && sid.HasFinishedTurn());
		Assert.Equal((int)SPM.RANGETYPE.near, SPMFactory.Create(reg, (int)ID.SWIPHT_STRIKE).GetRangeType(aldo));
		Use(reg, ID.ITEM_LIFT, cora, 2, 1);
		Assert.Equal("Item Lift: Sword 1 from Sid", reg.game.textUsedSPM.GetText());
		Use(reg, ID.PICK_POCKET, cora, 2, 1);
		// Item Lift only names the item, while Pick Pocket adds two entries to collectedChests:
		// the sword and then the silver.
		Assert.Equal("Sword 1|10 Silver", reg.sm.collectedChests[0].GetText(reg) + "|" + reg.sm.collectedChests[1].GetText(reg));
		Assert.True(sid.equipment[0].type == 0 && cora.IsHidden());
		sid.SetHP(20);
		Use(reg, ID.BACKSTAB, cora, 2, 1);
		// A worked case: if Cora's attack is 7, Sid's HP must fall to at most 20 - 2*5 = 10. Cora
		// must still be hidden after striking.
		Assert.True(sid.GetHP() <= 20 - 2 * (cora.GetAtk() - 2) && cora.IsHidden());
		// fire and conversion reach the target's group, not the neutral beside it
		Char mira = Unit(reg, 1, "Mira", 5, 3, enemy);
		Char pete = Unit(reg, 3, "Pete", 6, 4, Faction.NEUTRAL);
		Char tam = Unit(reg, 2, "Tam", 4, 4, ally);
		Unit(reg, 1, "Tib", 5, 4, enemy);
		Use(reg, ID.FAN_OF_FLAMES, tam, 5, 4);
		Assert.True(mira.GetHP() < 22 && pete.GetHP() == 20 && tam.GetHP() == 18);
		Use(reg, ID.CONVERT, tam, 5, 4);
		// Both enemies report the same faction code, while Pete keeps the neutral code.
		Assert.Equal("0 0 2", mira.GetFaction() + " " + reg.charList.GetCharByName("Tib").GetFaction() + " " + pete.GetFaction());
		// a unit taken over returns when the buff runs out
		Use(reg, ID.DOMINATE, tam, 6, 4);
		// The takeover lasts through exactly one CountDown, and the second one returns Pete to
		// neutral.
		reg.buffList.CountDown();
		Assert.Equal(ally, pete.GetFaction());
		reg.buffList.CountDown();
		Assert.Equal(Faction.NEUTRAL, pete.GetFaction());
		Use(reg, ID.WARP, tam, 6, 4);
		// Warp swaps places, so Tam ends on Pete's tile at 6,4 and Pete moves to Tam's old tile at
		// 4,4.
		Assert.True(reg.charList.Get(new Coord(6, 4)) == tam && reg.charList.Get(new Coord(4, 4)) == pete);
		Use(reg, ID.INTERVENTION, aldo, 2, 2);
		// Aldo moves onto Cora's tile at 2,2, and Cora ends in row 1 with only the protected
		// condition.
		Assert.True(aldo.GetX() == 2 && aldo.GetY() == 2 && cora.GetY() == 1 && cora.GetConditions() == Char.CONDITION_PROTECTED);
		cora.SetHidden(false);
		Use(reg, ID.CONCEAL, cora, 1, 1);
		Char bern = Unit(reg, 3, "Bern", 3, 2, ally);
		aldo.SetHidden(false);
		Use(reg, ID.RESCUE, bern, 3, 2);
		// Rescue hides Bern and the allies around him, but never the enemy Sid.
		Assert.True(cora.IsHidden() && bern.IsHidden() && aldo.IsHidden() && !sid.IsHidden());
		Use(reg, ID.PURGE, bern, 3, 2);
		Assert.True(bern.GetAtkType() == (int)Battle.ATKTYPE.HOLY && aldo.GetAtkType() == (int)Battle.ATKTYPE.PHYSICAL);
		Use(reg, ID.SANCTIFY, bern, 3, 2);
		Assert.Equal((int)Battle.ATKTYPE.HOLY, aldo.GetAtkType());
		// the pool: called, employed, replaced, sent home
		reg.objList.Add(Obj.TYPE_OUTPOST_ALLY, "", 1, 4);
		Char dane = Unit(reg, 5, "Dane", 2, 4, ally);
		dane.SetPoolCharacter(true);
		Char[] pool = new Char[3];
		for (int i = 0; i < 3; i++) {
			(pool[i] = Unit(reg, 0, "P" + i, 0, 0, ally)).SetPoolCharacter(true);
			reg.allyPool.Deactivate(pool[i]);
		}
		pool[0].SetTurnsStillKnockedOut(1);
		int allies = reg.charList.GetNoOfAllies();
		reg.action.allyCallName = "P1";
		// Call Unit takes the name from allyCallName, puts P1 on the outpost at 1,4 and marks it
		// summoned. The ally count stays the same, which matches the rule that called units are
		// not active.
		Use(reg, ID.CALL_UNIT, dane, 2, 4);
		Assert.True(reg.charList.Get(new Coord(1, 4)) == pool[1] && pool[1].IsSummoned() && reg.charList.GetNoOfAllies() == allies);
		Use(reg, ID.EMPLOY, dane, 3, 4);
		// P0 was knocked out before the calls, and Employ brings P2.
		Assert.True(reg.charList.Get(new Coord(3, 4)) == pool[2]);
		reg.action.allyCallName = "P0";
		Use(reg, ID.REPLACE, dane, 2, 3);
		// Replace brings P0 by name and sends Dane into the pool in his place.
		Assert.True(reg.charList.Get(new Coord(2, 3)) == pool[0] && reg.allyPool.Contains(dane));
		Use(reg, ID.SEND_HOME, bern, 2, 3);
		Assert.True(reg.allyPool.Contains(pool[0]) && !reg.charList.Contains(pool[0]));
		// a chest opens for an ally ending its turn on it, unless hidden
		reg.objList.Add(Obj.TYPE_TREASURE, "4 2", 3, 2);
		reg.cmdQueue.SetFinishedTurnChar(bern, true);
		bern.SetHidden(false);
		// The first end of turn happens while Bern is still hidden from Rescue, so nothing opens.
		// Index 2 follows the two Pick Pocket entries.
		reg.cmdQueue.SetFinishedTurnChar(bern, true);
		Assert.Equal("Holy Mace 2", reg.sm.collectedChests[2].GetText(reg));
		Assert.False(reg.objList.IsTreasure(3, 2));
	}

	[Fact]
	public void RangesAndLinesOfSight() {
		SystemRegistry reg = Field();
		Coord c = new Coord(2, 2);
		string inRange = string.Empty;
		foreach (Coord to in new[] { new Coord(2, 2), new Coord(3, 2), new Coord(3, 3), new Coord(5, 2), new Coord(6, 3) }) {
			// One character is added per range type from 0 to line: a digit if the target is in
			// range, a dash if not. For example, 3,2 gives "-12-4".
			for (int r = 0; r <= (int)SPM.RANGETYPE.line; r++) {
				inRange += ActRng.IsInRange(c, to, r) ? r.ToString() : "-";
			}
			inRange += " ";
		}
		Assert.Equal("0---- -12-4 --23- ---34 ----- ", inRange);
		Assert.False(reg.ce.IsFreeLineOfSight(c, new Coord(5, 2)));	// the blocked tile 4,2
		Assert.True(reg.ce.IsFreeLineOfSight(c, new Coord(2, 4)));
		Char aldo = Unit(reg, 0, "Aldo", 2, 3, Faction.ALLY);
		// Aldo standing at 2,3 between 2,2 and 2,4 now blocks the line of sight, and the next
		// assert finds him as the adjacent unit.
		Assert.False(reg.ce.IsFreeLineOfSight(c, new Coord(2, 4)));
		Assert.Equal(aldo, reg.ce.GetAdjacentCharacter(c, 1));
		Assert.Null(reg.ce.GetAdjacentCharacter(new Coord(6, 1), 2));
	}
}
