/*
 * Plays the tutorial's first battle through scripted input sessions and checks the text dump of
 * the screen, then tests the battle rules directly on a registry built in code. The session tests
 * start in the camp with StartFirstSteps or StartBattle, send taps and cell picks, and match lines
 * of the dump. WinFirstSteps is shared by the victory and replay tests. The rule tests build a
 * SystemRegistry with Registry, place units with Unit, and change static flags in GameOptions and
 * Faction that they restore in finally blocks. The "Shared state" collection keeps these classes
 * from running in parallel, so those statics are never changed by two tests at once.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Shared state")]
public class BattleTests {
	// The tutorial's "First Steps": Aldo at 3,3; Grub (the leader, an archer) boxed in at 8,3; Brute
	// at 1,6; Old Pete (neutral) at 3,5; a pillar at 5,2.
	private static PlaySession StartFirstSteps() {
		// Frame 1 of the camp panel opens the campaign map and the marker starts its scenario, so
		// the session stops at the mission briefing before any talk has been tapped.
		return PlaySession.Camp("Tutorial").Taps("sprite panel_camp.png frame 1", "sprite map_marker.png");
	}

	internal static PlaySession StartBattle() {
		PlaySession s = StartFirstSteps();
		// The center tap leaves the briefing for the first talk, and Skip drops the remaining
		// talks, so the returned session is on turn 1 with Aldo under the cursor.
		s.Send("tap 0.5 0.5");
		s.Tap("text \"Skip\"");
		return s;
	}

	// Aldo walks next to Grub and strikes him every turn until he falls.
	private static void WinFirstSteps(PlaySession s) {
		// Selects Aldo and moves him to 7,3, right next to Grub. Each round selects Aldo again,
		// aims at 8,3 and confirms the strike. A normal hit does 8, so three hits take Grub's 22
		// HP. The loop stops early on "Victory!" and is capped at four rounds.
		s.Send("cell 3 3");
		s.Send("cell 7 3");
		for (int i = 0; i < 4 && !s.Screen.Contains("Victory!"); i++) {
			s.Send("cell 7 3");
			s.Send("cell 8 3");
			s.Send("cell 8 3");
		}
		Assert.Contains("text \"Victory!\"", s.Screen);
	}

	[Fact]
	public void StartingAScenarioShowsTheMissionTalkAndBattlefield() {
		using (PlaySession s = StartFirstSteps()) {
			Assert.Contains("text \"First Steps\"", s.Screen);
			Assert.Contains("text \"Level 1\"", s.Screen);
			Assert.Contains("text \"Beat Grub, the leader of the bandits. Beware of his brute.\"", s.Screen);
			// The autosave is written when the scenario starts, and the replay test depends on it.
			Assert.True(File.Exists(Path.Combine(s.DataDir, "autosave.sav")));
			// Each center tap moves on one talk. After the third there is no Skip button and the
			// battlefield is shown.
			s.Send("tap 0.5 0.5");
			Assert.Contains("text \"Nobody passes the valley! Brute, get them!\"", s.Screen);
			Assert.Contains("text \"Grub\" red", s.Screen);
			s.Send("tap 0.5 0.5");
			Assert.Contains("text \"Beat Grub and the bandits will run.\"", s.Screen);
			Assert.Contains("text \"Aldo\" blue", s.Screen);
			s.Send("tap 0.5 0.5");
			Assert.DoesNotContain("Skip", s.Screen);
			Assert.Contains("battlefield 8x6, turn 1, your turn, cursor 3,3", s.Screen);
			// Row 3 of the map dump: the bracket marks the cursor on Aldo (A) at column 3, and
			// Grub (B) sits at column 8.
			Assert.Contains("  3 .  . [A  .  .  .  .  B \n", s.Screen);
			Assert.Contains("A Aldo (Aldo) ally Warrior Lv1 HP 30/30 at 3,3", s.Screen);
			Assert.Contains("C Brute (Brute) enemy Knight Lv3 HP 44/44 at 1,6", s.Screen);
			Assert.Contains("D Old Pete (Pete) neutral Priest Lv1 HP 20/20 at 3,5", s.Screen);
			Assert.Contains("text \"End Turn\"", s.Screen);
			Assert.Contains("music: game_music_battle2.mp3", s.Screen);
		}
	}

	[Fact]
	public void LookingAroundMovesTheCursorAndTheCamera() {
		using (PlaySession s = StartBattle()) {
			s.Send("cell 5 2");
			Assert.Contains("text \"Tile 5,2: walkable, pillar\"", s.Screen);
			s.Send("cell 8 3");
			Assert.Contains("text \"Grub  Archer Lv1  HP 22/22  Atk 9  Def 2  Enemy units (red flag)\"", s.Screen);
			Assert.Contains("[B:", s.Screen);
			// The zoom is only checked by its distance: the wheel sets 8.000, and the pinch must
			// move it away from that value.
			s.Send("wheel 4");
			Assert.Contains("camera distance 8.000", s.Screen);
			s.Send("pinch 0.5");
			Assert.DoesNotContain("camera distance 8.000", s.Screen);
			s.Send("wheel 8");
			// Keeps 40 characters from "tiles in view" onward so that the check after the drag
			// fails unless the visible tiles changed.
			string view = s.Screen.Substring(s.Screen.IndexOf("tiles in view"), 40);
			s.Send("drag 0.6 0.5 0.2 0.5");
			Assert.DoesNotContain(view, s.Screen);
		}
	}

	[Fact]
	public void SelectedUnitShowsItsActionsAndWalks() {
		using (PlaySession s = StartBattle()) {
			s.Send("cell 3 3");
			Assert.Contains("text \"Wait\"", s.Screen);
			Assert.Contains("text \"Attack\"", s.Screen);
			Assert.Contains("text \"Knockout Strike\"", s.Screen);
			Assert.Contains("text \"Back\"", s.Screen);
			// Old Pete blocks the way to 3,6
			Assert.Contains("  6 C  .+ .  .+ .  .  .  $ \n", s.Screen);
			// Picking the pillar tile moves the selected unit there. "*" then marks the moved unit
			// in the dump.
			s.Send("cell 5 2");
			Assert.Contains("A Aldo (Aldo) ally Warrior Lv1 HP 30/30 at 5,2", s.Screen);
			Assert.Contains("[A* #x", s.Screen);
		}
	}

	[Fact]
	public void AttackHurtsTheTargetAndFriendlyFireNeedsConsent() {
		using (PlaySession s = StartBattle()) {
			// Selects Aldo, steps him to 3,4 and picks Old Pete at 3,5 twice. While the option is
			// still in its starting state, no consent question comes up.
			s.Send("cell 3 3");
			s.Send("cell 3 4");
			s.Send("cell 3 5");
			s.Send("cell 3 5");
			Assert.DoesNotContain("Do you really", s.Screen);
			s.Tap("text \"Back\"");
			s.Tap("text \"Menu\"");
			s.Tap("text \"Options\"");
			// Tapping the option label toggles Friendly Fire. The same four picks then end in the
			// consent question.
			s.Tap("text \"Friendly Fire - Off\"");
			s.Tap("sprite img_options.png");
			s.Send("cell 3 3");
			s.Send("cell 3 4");
			s.Send("cell 3 5");
			s.Send("cell 3 5");
			Assert.Contains("text \"Do you really want to attack an ally?\"", s.Screen);
			// Answering "No" cancels the strike, so Pete keeps his full HP.
			s.Tap("\"No\"");
			Assert.Contains("Pete) neutral Priest Lv1 HP 20/20", s.Screen);
			s.Send("cell 7 3");
			s.Send("cell 8 3");
			Assert.Contains("cursor 8,3 attack", s.Screen);
			s.Send("cell 8 3");
			// A normal hit is 8 and a critical doubles it to 16, so Grub's HP is either 22-8=14 or
			// 22-16=6.
			Assert.Matches("text \"Aldo hits Grub (8|16 critical)\"", s.Screen);
			Assert.Matches("B Grub \\(Grub\\) enemy Archer Lv1 HP (14|6)/22 at 8,3", s.Screen);
		}
	}

	[Fact]
	public void BackPutsTheUnitBackAndWaitEndsItsTurnWithATalk() {
		using (PlaySession s = StartBattle()) {
			s.Send("cell 3 3");
			s.Send("cell 5 5");
			Assert.Contains("Aldo) ally Warrior Lv1 HP 30/30 at 5,5", s.Screen);
			// Back, used before the unit acts, returns Aldo to his start tile and leaves the turn
			// open.
			s.Tap("text \"Back\"");
			Assert.Contains("Aldo) ally Warrior Lv1 HP 30/30 at 3,3", s.Screen);
			Assert.Contains("text \"End Turn\"", s.Screen);
			s.Send("cell 3 3");
			s.Send("cell 5 2");
			// Waiting on the pillar tile plays that tile's talk and marks Aldo as finished for the
			// turn.
			s.Tap("text \"Wait\"");
			Assert.Contains("text \"From the pillar I see the whole valley.\"", s.Screen);
			Assert.Contains("at 5,2 finished", s.Screen);
		}
	}

	[Fact]
	public void EndTurnRunsTheComputersTurn() {
		using (PlaySession s = StartBattle()) {
			// During the computer's turn Brute moves from 1,6 to 1,3 and Grub from 8,3 to 5,3, and
			// Aldo loses 5 HP, or 10 on a critical.
			s.Tap("text \"End Turn\"");
			Assert.Contains("battlefield 8x6, turn 2, your turn", s.Screen);
			Assert.Contains("text \"Turn 2\"", s.Screen);
			Assert.Contains("C Brute (Brute) enemy Knight Lv3 HP 44/44 at 1,3", s.Screen);
			Assert.Matches("A Aldo \\(Aldo\\) ally Warrior Lv1 HP (25|20)/30 at 3,3\n", s.Screen);
			Assert.Contains("B Grub (Grub) enemy Archer Lv1 HP 22/22 at 5,3", s.Screen);
		}
	}

	[Fact]
	public void VictoryRewardsAndCountsTheScenario() {
		using (PlaySession s = StartBattle()) {
			WinFirstSteps(s);
			// Rewards listed on the victory screen.
			foreach (string t in new[] { "100 Silver", "Shield 1", "Ally ~ Thief Lvl 1", "Merc ~ Archer Lvl 1", "Merc ~ Priest Lvl 1 (padlock)", "The valley is safe again." }) {
				Assert.Contains("text \"" + t + "\"", s.Screen);
			}
			s.Tap("text \"Continue\"");
			Assert.Contains("Opponents defeated: 1", s.Screen);
			Assert.Contains("Aldo: kills 1", s.Screen);
			s.Send("tap 0.5 0.5");
			Assert.Contains("text \"Victories: 1\"", s.Screen);
			// The camp starts with 1000 silver, and the 100 Silver reward brings it to 1100.
			Assert.Contains("text \"Silver: 1100\"", s.Screen);
			Assert.Contains("\"New 2\"", s.Screen);
			Assert.Contains("music: game_music_dialog.mp3", s.Screen);
			s.Tap("sprite panel_camp.png frame 1");
			// The tutorial's scenarios are 1, 6 and 7, so once 1 is won the map marks 6 and no
			// longer shows 1.
			Assert.Contains("text \"6\" white", s.Screen);
			Assert.DoesNotContain("text \"1\" white", s.Screen);
		}
	}

	[Fact]
	public void ReplayStartsTheScenarioAgainFromTheAutosave() {
		using (PlaySession s = StartBattle()) {
			WinFirstSteps(s);
			// Replay restarts from the autosave taken at scenario start, so the briefing comes
			// back and Grub is unhurt at 8,3.
			s.Tap("text \"Replay\"");
			s.Send("tap 0.5 0.5");
			Assert.Contains("text \"First Steps\"", s.Screen);
			s.Send("tap 0.5 0.5");
			s.Tap("text \"Skip\"");
			Assert.Contains("battlefield 8x6, turn 1, your turn", s.Screen);
			Assert.Contains("B Grub (Grub) enemy Archer Lv1 HP 22/22 at 8,3", s.Screen);
			s.Tap("text \"Menu\"");
			s.Tap("text \"Retreat\"");
			s.Tap("\"Yes\"");
			// Retreating from the replayed battle shows no victory, because the autosave predates
			// the win.
			Assert.Contains("text \"Victories: 0\"", s.Screen);
		}
	}

	[Fact]
	public void DefeatReloadsTheCampAndCountsIt() {
		using (PlaySession s = StartBattle()) {
			// With Aldo idle, the computer's turns wear him down. The loop ends on "Defeat" and is
			// capped at six turns.
			for (int i = 0; i < 6 && !s.Screen.Contains("Defeat"); i++) {
				s.Tap("text \"End Turn\"");
			}
			Assert.Contains("text \"Defeat\" red", s.Screen);
			s.Tap("text \"Continue\"");
			Assert.Contains("Allies defeated: 1", s.Screen);
			s.Send("tap 0.5 0.5");
			Assert.Contains("text \"Defeats: 1\"", s.Screen);
			Assert.Contains("text \"Victories: 0\"", s.Screen);
			s.Tap("sprite panel_camp.png frame 0");
			// After the defeat Aldo is still listed among the units, and the same scenario can be
			// started again.
			Assert.Contains("Warrior  Lv.1   Aldo", s.Screen);
			s.Taps("Back", "sprite panel_camp.png frame 1", "sprite map_marker.png");
			s.Send("tap 0.5 0.5");
			s.Tap("text \"Skip\"");
			Assert.Contains("text \"End Turn\"", s.Screen);
		}
	}

	[Fact]
	public void RetreatGoesBackToTheCamp() {
		using (PlaySession s = StartBattle()) {
			s.Tap("text \"Menu\"");
			foreach (string t in new[] { "Save", "Load", "Options", "Retreat" }) {
				Assert.Contains("text \"" + t + "\"", s.Screen);
			}
			s.Tap("text \"Retreat\"");
			s.Tap("\"Yes\"");
			Assert.Contains("text \"Retreats: 1\"", s.Screen);
			Assert.DoesNotContain("battlefield", s.Screen);
		}
	}

	//----------------------------------------
	// rules
	//----------------------------------------
	internal static SystemRegistry Registry(params string[] rows) {
		SystemRegistry reg = new SystemRegistry();
		// Each string is a row and its characters are columns. The width comes from rows[0], so an
		// empty array throws, a shorter row leaves blocked zero tiles, and a longer row overruns
		// the array. The ranges asserted below treat tile x,y as column x-1 of row y-1.
		int[,] tiles = new int[rows.Length, rows[0].Length];
		for (int r = 0; r < rows.Length; r++) {
			for (int c = 0; c < rows[r].Length; c++) {
				// "#" becomes an unwalkable 0 tile. Every other character is walkable.
				tiles[r, c] = rows[r][c] == '#' ? 0 : 1;
			}
		}
		reg.tileGrid = new TileGrid(reg, tiles);
		reg.charList = new CharList(reg);
		reg.allyPool = new CharPool(reg, Char.TEAM_ALLY);
		reg.items = new ManagerItems(reg);
		reg.sm = new ManagerScenario(reg);
		reg.effects = new EffectList();
		reg.mgrSound = new GameObject("Sound").AddComponent<ManagerSound>();
		// Only the HP font is supplied, and every other GameService dependency is null.
		reg.game = new GameService(reg, new GameObject("Text").AddComponent<FontHP>(), null, null, null, null, null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
		reg.ce = new EngineCharacter(reg);
		reg.mat = new ManagerActionTiles(reg);
		reg.buffList = new BuffList(reg);
		return reg;
	}

	internal static Char Unit(SystemRegistry reg, byte classId, string name, int x, int y, int faction) {
		Char chr = CharFactory.Create(reg, true, classId, 1, name, name, x, y, faction, false, 0, false, true, 1);
		// Only units in charList take part in movement, attacks and scenario events.
		reg.charList.Add(chr);
		return chr;
	}

	private static string Tiles(CoordList coords) {
		// Joins the coordinates as "x,y" separated by spaces, in list order. An empty list gives
		// an empty string.
		string s = string.Empty;
		foreach (Coord c in coords) {
			s += c.GetX() + "," + c.GetY() + " ";
		}
		return s.Trim();
	}

	[Fact]
	public void MovementRangeStopsAtOpponentsAndAtBuddiesUnlessPassingIsAllowed() {
		// The "#" here is tile 3,2. Mira stands at 2,1 between Aldo and Grub, and Grub is at 4,1.
		SystemRegistry reg = Registry("......", "..#...");
		Char aldo = Unit(reg, CharClassIds.CLASS_ID_WARRIOR, "Aldo", 1, 1, Faction.ALLY);
		Unit(reg, CharClassIds.CLASS_ID_ARCHER, "Mira", 2, 1, Faction.ALLY);
		Unit(reg, CharClassIds.CLASS_ID_THIEF, "Grub", 4, 1, Faction.ENEMY);
		try {
			GameOptions.flagBlockingBuddies = true;
			// With blocking on, Mira closes the way east, so Aldo can only go down to 1,2 and
			// across to 2,2.
			Assert.Equal("1,1 1,2 2,2", Tiles(reg.mat.GetMovementRange(aldo)));
			GameOptions.flagBlockingBuddies = false;
			// With blocking off, Aldo may pass Mira, and 3,1 is the last step before the enemy at
			// 4,1. The path excludes its start tile.
			Assert.Equal("1,1 2,1 1,2 3,1 2,2", Tiles(reg.mat.GetMovementRange(aldo)));
			Assert.Equal("2,1 3,1", Tiles(ToCoords(reg.mat.GetPath(aldo.GetXY(), new Coord(3, 1), reg.mat.GetMovementRange(aldo)))));
		} finally {
			// Restores the setting other tests assume.
			GameOptions.flagBlockingBuddies = true;
		}
	}

	private static CoordList ToCoords(FlexList path) {
		// Copies the path into a CoordList so it can be printed with Tiles.
		CoordList coords = new CoordList();
		foreach (Coord c in path) {
			coords.Add(c.GetX(), c.GetY());
		}
		return coords;
	}

	[Fact]
	public void WarFlagsDecideWhoFightsTheNeutrals() {
		try {
			// Allies and enemies are always at war. The neutrals fight a side only after war on it
			// is declared, and each declaration is one-way per pair.
			Assert.True(Faction.IsWarBetween(Faction.ALLY, Faction.ENEMY));
			Assert.False(Faction.IsWarBetween(Faction.ALLY, Faction.ALLY));
			Assert.False(Faction.IsWarBetween(Faction.NEUTRAL, Faction.ALLY));
			Faction.DeclareWarNeutralAlly(true);
			Assert.True(Faction.IsWarBetween(Faction.NEUTRAL, Faction.ALLY));
			Assert.False(Faction.IsWarBetween(Faction.ENEMY, Faction.NEUTRAL));
			Faction.DeclareWarNeutralEnemy(true);
			Assert.True(Faction.IsWarBetween(Faction.ENEMY, Faction.NEUTRAL));
		} finally {
			Faction.DeclareWarNeutralAlly(false);
			Faction.DeclareWarNeutralEnemy(false);
		}
	}

	[Fact]
	public void StrikesCostHPAndAreReturnedFromWithinRange() {
		SystemRegistry reg = Registry("......", "......");
		Char aldo = Unit(reg, CharClassIds.CLASS_ID_WARRIOR, "Aldo", 1, 1, Faction.ALLY);
		Char grub = Unit(reg, CharClassIds.CLASS_ID_ARCHER, "Grub", 2, 1, Faction.ENEMY);
		Char sid = Unit(reg, CharClassIds.CLASS_ID_THIEF, "Sid", 1, 2, Faction.ENEMY);
		// A magic attack of 9 on the warrior arrives as 7, doubled to 14 on a critical.
		Damage magic = ((EngineCharacter)reg.ce).GetDamage(9, (int)Battle.ATKTYPE.MAGIC, aldo);
		Assert.Equal(magic.flagCritical ? 14 : 7, magic.amount);
		// an archer cannot strike back at an adjacent unit
		reg.ce.Attack(aldo, grub, aldo.GetAtk(), aldo.GetAtkType(), 1);
		// Aldo's strike takes Grub from 22 to 14, or to 6 on a critical, and the damage is counted
		// as direct damage.
		Assert.Contains(grub.GetHP(), new[] { 14, 6 });
		Assert.Equal(30, aldo.GetHP());
		Assert.Equal(22 - grub.GetHP(), aldo.statTotalDamageDirect);
		// a thief next to the attacker does
		reg.ce.Attack(aldo, sid, aldo.GetAtk(), aldo.GetAtkType(), 1);
		// Sid returns 4, or 8 on a critical, and the damage is booked as retaliation.
		Assert.Contains(aldo.GetHP(), new[] { 26, 22 });
		Assert.Equal(30 - aldo.GetHP(), sid.statTotalDamageRetaliation);
		// The strikes leave effects queued in reg.effects.
		Assert.True(reg.effects.IsBusy());
		// a unit of the pool is knocked out into the pool, any other dies
		aldo.SetPoolCharacter(true);
		aldo.SetHP(1);
		// Attack 50 on 1 HP with attack type 0 is sure to knock Aldo out. Being a pool unit, he
		// moves from charList to the ally pool with a knockout timer, and Grub gets the kill.
		reg.ce.Attack(grub, aldo, 50, 0, 1);
		Assert.False(reg.charList.Contains(aldo));
		Assert.True(reg.allyPool.Contains(aldo));
		Assert.Equal(EngineCharacter.TURNS_KNOCKED_OUT, aldo.GetTurnsStillKnockedOut());
		Assert.Equal(1, grub.statNoOfKills);
		sid.SetHP(1);
		reg.ce.Attack(grub, sid, 50, 0, 1);
		Assert.False(reg.charList.Contains(sid) || reg.allyPool.Contains(sid));
	}

	[Fact]
	public void ScenarioIsWonOrLostByItsEvents() {
		SystemRegistry reg = Registry("....");
		// The events are: Grub killed wins, all allies defeated loses, and a turn ending with an
		// ally on 4,1 wins. The first two fire only when their unit is actually missing from
		// charList.
		reg.sm.events.Add(new GameEvent(GameEvent.EVT_KILLED, GameEvent.ACTION_SCEN_WON, "Grub", -1, new Coord(0, 0), new Coord(0, 0), null));
		reg.sm.events.Add(new GameEvent(GameEvent.EVT_KILLED, GameEvent.ACTION_SCEN_LOSS_ALL_DEFEATED, "", -1, new Coord(0, 0), new Coord(0, 0), null));
		reg.sm.events.Add(new GameEvent(GameEvent.EVT_TURN_ENDED, GameEvent.ACTION_SCEN_WON_AFTER_POSITION_REACHED, "", -1, new Coord(4, 1), new Coord(0, 0), null));
		Char aldo = Unit(reg, CharClassIds.CLASS_ID_WARRIOR, "Aldo", 1, 1, Faction.ALLY);
		Char grub = Unit(reg, CharClassIds.CLASS_ID_ARCHER, "Grub", 3, 1, Faction.ENEMY);
		reg.sm.ProcessEvents(GameEvent.EVT_KILLED);
		reg.sm.ProcessEvents(GameEvent.EVT_TURN_ENDED);
		Assert.Equal(Scenario.STATE_NEUTRAL, reg.sm.GetScenarioState());
		// Reaching the target tile wins at the next turn end.
		aldo.SetXY(4, 1);
		reg.sm.ProcessEvents(GameEvent.EVT_TURN_ENDED);
		Assert.Equal(Scenario.STATE_VICTORY, reg.sm.GetScenarioState());
		// Each state is reset to neutral before the next check, so the earlier result does not
		// carry over.
		reg.sm.SetScenarioState(Scenario.STATE_NEUTRAL);
		reg.charList.Remove(aldo);
		reg.sm.ProcessEvents(GameEvent.EVT_KILLED);
		Assert.Equal(Scenario.STATE_DEFEAT, reg.sm.GetScenarioState());
		reg.sm.SetScenarioState(Scenario.STATE_NEUTRAL);
		reg.charList.Add(aldo);
		reg.charList.Remove(grub);
		reg.sm.ProcessEvents(GameEvent.EVT_KILLED);
		Assert.Equal(Scenario.STATE_VICTORY, reg.sm.GetScenarioState());
	}
}
