/*
 * Checks saving and loading in two ways. Through PlaySession, it saves, overwrites, deletes,
 * autosaves and continues, then restarts on the same data directory. Directly, it builds byte
 * images of the three save formats and feeds them to ManagerPersistency and GameSavesList. The
 * format tests compare bodies rather than whole saves, because the header holds a time stamp.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("Shared state")]
public class SaveTests {
	/// <summary>
	/// Cuts Aldo's line, with his HP, out of the screen dump so that a later session can check the
	/// unit came back unchanged.
	/// </summary>
	private static string Aldo(PlaySession s) {
		string line = Regex.Match(s.Screen, "A Aldo [^\n]* HP [^\n]*").Value;
		Assert.NotEmpty(line);
		return line;
	}

	[Fact]
	public void SavingFromTheCampListsTheNewSaveAndAsksBeforeOverwriting() {
		using (PlaySession s = PlaySession.Camp().Taps("sprite icon_save.png", "[ Empty ]")) {
			Assert.Contains("text \"#1   Won: 0   Silver: 1000   ", s.Screen);
			Assert.Contains("text \"The Border War - Play Time 0:00 - Min. difficulty: ", s.Screen);
			// Overwriting #1 gives the save the next running number, so #2 replaces it in the
			// list.
			s.Taps("#1 ");
			Assert.Contains("text \"Overwrite this save?\"", s.Screen);
			s.Taps("\"Yes\"");
			Assert.Contains("text \"#2   Won: 0", s.Screen);
			Assert.DoesNotContain("#1", s.Screen);
			s.Taps("Cancel");
			Assert.Contains("text \"Victories: 0\"", s.Screen);
		}
	}

	[Fact]
	public void LoadingRestoresTheCampAndFromTheMainMenuTheBattlefieldSavedThere() {
		// The taps after the save change the camp; loading #1 must bring back the saved silver of
		// 1000.
		using (PlaySession s = PlaySession.Camp().Taps("sprite icon_save.png", "[ Empty ]", "Cancel", "sprite panel_camp.png frame 3",
				"Priest   Lv.1   Xavi", "\"Yes\"", "Back", "sprite icon_load.png")) {
			Assert.DoesNotContain("[ Empty ]", s.Screen);
			s.Taps("#1 ");
			Assert.Contains("text \"Silver: 1000\"", s.Screen);
		}
		string dir, aldo;
		using (PlaySession s = BattleTests.StartBattle().Taps("End Turn")) {
			dir = s.DataDir;
			s.Send("cell 4 4");
			aldo = Aldo(s);
			s.Taps("Menu", "Save", "[ Empty ]");
			Assert.Contains("text \"Tutorial - Play Time 0:00", s.Screen);
			s.Taps("Cancel");
			Assert.Contains("battlefield 8x6, turn 2, your turn", s.Screen);
		}
		using (PlaySession s = new PlaySession(dir).Taps("Load Game", "#1 ")) {
			Assert.Contains("battlefield 8x6, turn 2, your turn, cursor 4,4", s.Screen);
			Assert.Contains(aldo, s.Screen);
			Assert.Contains("music: game_music_battle", s.Screen);
			// Moving the cursor away from 4,4 and loading again must put it back at 4,4.
			s.Send("cell 5 2");
			s.Taps("Menu", "Load", "#1 ");
			Assert.Contains("cursor 4,4", s.Screen);
		}
	}

	[Fact]
	public void DeletingASaveAsksAndRemovesItsFile() {
		using (PlaySession s = PlaySession.Camp().Taps("sprite icon_save.png", "[ Empty ]", "[ Empty ]", "Delete", "#1 ")) {
			Assert.Contains("text \"Delete this save?\"", s.Screen);
			s.Taps("\"Yes\"");
			Assert.DoesNotContain("#1", s.Screen);
			Assert.Contains("text \"#2 ", s.Screen);
			// Deleting the save numbered #1 removes game1.sav from the data directory.
			Assert.False(File.Exists(Path.Combine(s.DataDir, "game1.sav")));
		}
	}

	[Fact]
	public void AutosavesReplayTheScenarioAndWithScumLoadingTheTurn() {
		string dir, aldo;
		using (PlaySession s = BattleTests.StartBattle().Taps("Menu", "Options", "Scum Loading - Off", "sprite img_options.png", "Menu", "Load")) {
			Assert.Contains("text \"autosave: Replay turn.", s.Screen);
			s.Taps("Cancel", "End Turn");
			dir = s.DataDir;
			aldo = Aldo(s);
		}
		using (PlaySession s = new PlaySession(dir).Taps("Load Game", "autosave: Replay turn.   Won: 0   Silver: 1000\"")) {
			Assert.Contains("turn 2, your turn", s.Screen);
			Assert.Contains(aldo, s.Screen);
			// With Scum Loading off again, the turn autosave drops out; the scenario autosave
			// returns to the camp.
			s.Taps("Menu", "Options", "Scum Loading - On", "sprite img_options.png", "Menu", "Load");
			Assert.DoesNotContain("Replay turn", s.Screen);
			s.Taps("autosave: Replay last scenario.   Won: 0   Silver: 1000\"");
			Assert.Contains("text \"Victories: 0\"", s.Screen);
			Assert.DoesNotContain("battlefield", s.Screen);
		}
	}

	[Fact]
	public void QuittingByTheBackKeyOffersContinueUnlessTheSuspensionSaveIsUnreadable() {
		string dir;
		using (PlaySession s = BattleTests.StartBattle()) {
			dir = s.DataDir;
			// Quitting by back and Yes mid-battle leaves a suspension save, which Continue
			// restores at turn 1 with the cursor at 3,3.
			s.Send("back");
			s.Taps("\"Yes\"");
		}
		using (PlaySession s = new PlaySession(dir).Taps("Continue")) {
			Assert.Contains("battlefield 8x6, turn 1, your turn, cursor 3,3", s.Screen);
		}
		// An unreadable suspension save makes Continue fall back to the main menu, and Continue
		// stays gone on the next start.
		File.WriteAllText(Path.Combine(dir, "suspension.sav"), "broken");
		using (PlaySession s = new PlaySession(dir).Taps("Continue")) {
			Assert.Contains("text \"New Campaign\"", s.Screen);
			Assert.DoesNotContain("Continue", s.Screen);
		}
		using (PlaySession s = new PlaySession(dir)) {
			Assert.DoesNotContain("Continue", s.Screen);
		}
	}

	[Fact]
	public void TheSavesListSurvivesARestartWithItsRunningNumbers() {
		string dir;
		using (PlaySession s = PlaySession.Camp().Taps("sprite icon_save.png", "[ Empty ]", "[ Empty ]")) {
			dir = s.DataDir;
		}
		// After a restart the list still shows the empty slot first and #2 before #1, and the next
		// save gets #3, so the counter is kept.
		using (PlaySession s = PlaySession.Camp("The Border War", dir).Taps("sprite icon_save.png")) {
			Assert.Matches("\\[ Empty \\][^#]*#2   [^#]*The Border War[^#]*#1   ", s.Screen);
			s.Taps("[ Empty ]");
			Assert.Contains("text \"#3   Won: 0", s.Screen);
		}
		// The two-byte file cannot be read as a save; a tap dismisses the error and returns to the
		// main menu.
		File.WriteAllText(Path.Combine(dir, "game1.sav"), "ab");
		using (PlaySession s = new PlaySession(dir).Taps("Load Game", "#1 ")) {
			Assert.Contains("text \"The save could not be read.\"", s.Screen);
			s.Send("tap 0.5 0.5");
			Assert.Contains("text \"New Campaign\"", s.Screen);
			Assert.DoesNotContain("Tutorial", s.Screen);
		}
	}

	//----------------------------------------
	// rules
	//----------------------------------------
	private static SystemRegistry Registry() {
		// Builds a registry by hand for the format tests, with every GameService dependency null;
		// the persistency manager is created last, once the rest is in place.
		SystemRegistry reg = new SystemRegistry();
		reg.factory = new GameObject("PrefabFactory").AddComponent<PrefabFactory>();
		reg.cmps = new Campaigns(reg);
		reg.sm = new ManagerScenario(reg);
		reg.charList = new CharList(reg);
		reg.allyPool = new CharPool(reg, Char.TEAM_ALLY);
		reg.enemyPool = new CharPool(reg, Char.TEAM_ENEMY);
		reg.objList = new ObjList(reg);
		reg.buffList = new BuffList(reg);
		reg.items = new ManagerItems(reg);
		reg.gameSavesList = new GameSavesList();
		reg.game = new GameService(reg, null, null, null, null, null, null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
		reg.cursor = reg.factory.CreateCursor(reg);
		GameObject cam = new GameObject("Main Camera");
		// Tagged MainCamera, the tag that Unity's Camera.main looks for.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		reg.camera = cam.AddComponent<TileGridCamera>();
		reg.pm = new ManagerPersistency(reg);
		return reg;
	}

	// what a save holds after its header's time stamp
	private static byte[] Body(byte[] save) {
		BinaryReader br = new BinaryReader(new MemoryStream(save));
		// Skips the header: the format name, two ints and the time stamp string, each read as
		// BinaryWriter wrote it.
		br.ReadString(); br.ReadInt32(); br.ReadInt32(); br.ReadString();
		return new ArraySegment<byte>(save, (int)br.BaseStream.Position, save.Length - (int)br.BaseStream.Position).ToArray();
	}

	/// <summary>
	/// Writes the values in order with BinaryWriter. A byte[] goes in raw, so nested Write results
	/// splice into the stream, and a value of any other type writes nothing. A bare literal is a
	/// four-byte int, so single-byte fields need a (byte) cast.
	/// </summary>
	private static byte[] Write(params object[] values) {
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		foreach (object v in values) {
			switch (v) {
				case string t: bw.Write(t); break;
				case int i: bw.Write(i); break;
				case bool f: bw.Write(f); break;
				case byte b: bw.Write(b); break;
				case long l: bw.Write(l); break;
				case float x: bw.Write(x); break;
				case byte[] a: bw.Write(a); break;
			}
		}
		return ms.ToArray();
	}

	// n ints counting up from first, or levels 3, 2, 1, 3, .. for first 0
	private static byte[] Ints(int n, int first) {
		object[] v = new object[n];
		for (int i = 0; i < n; i++) {
			// For example, Ints(6, 0) yields 3, 2, 1, 3, 2, 1 and Ints(7, 1) yields 1 to 7, each
			// as a four-byte int.
			v[i] = first > 0 ? first + i : 3 - i % 3;
		}
		return Write(v);
	}

	// a unit with every value away from its default; names of old saves may end in a line break
	private static byte[] Unit(string format, byte classId, string name, int faction, int n, int focusElements, int hp) {
		// TM_03 adds a block after the names, and only allies carry the 19 ints and two zeros. The
		// test below expects the display name Aldo in every format, so reading TM_01 must drop the
		// trailing line break.
		return Write(classId, 3, name, name + (format == "TM_01" ? "\n" : ""), format == "TM_03" ? Write(true, "", 0, false) : new byte[0],
			n, n + 1, faction, true, 1, n == 2, n + 1, Char.CONDITION_PROTECTED, new byte[] { 1, 2, 1, 6, 2, 0, 7, 1, 0, 8, 3, 0 },
			40 + n, hp, n, 5, 7, true, true, false, true, 2, 1, 2, 3, 4, 5, 6, n, focusElements, Ints(focusElements, 0),
			faction == Faction.ALLY ? Write(Ints(19, 1), 0, 0) : new byte[0], 9);
	}

	/// <summary>
	/// A save of the format on the tutorial's first battle, with Aldo in the army, Grub in the
	/// enemy's reserve, Pete and Mira on the battlefield.
	/// </summary>
	private static byte[] OldSave(string format) {
		// TM_01 keeps the two long times, 600 and 60, at the very end, while TM_02 and TM_03 put
		// them after the difficulty. Only TM_03 carries the campaign info and the extra Aldo
		// record.
		bool tm1 = format == "TM_01", tm3 = format == "TM_03";
		byte[] none = new byte[0], times = Write(600L, 60L);
		return Write(format, 3, 4, "then", "Tut", tm3 ? Write("Tutorial - info", "", 0, false) : none, 500, 2, 3, GameOptions.DIFFICULTY_1, 1,
			tm1 ? none : times, 1, 1, tm3 ? Write(1, "Aldo", (byte)5) : none, 1, 2, 3, 2, -1, 50, 3, 2, 1, (byte)2, "Mia", "Mia M", 4, 1, 30, true,
			1, 2, 40, 4, 2, 2.5f, -1.5f, -8f, false, false, 2, (byte)5, "gold", 8, 6, (byte)4, "", 5, 2, 4, 5,
			1, Unit(format, 0, "Aldo", Faction.ALLY, 1, 6, 66), 1, Unit(format, 4, "Grub", Faction.ENEMY, 2, 7, 20),
			2, Unit(format, 3, "Pete", Faction.NEUTRAL, 3, 8, 20), Unit(format, 1, "Mira", Faction.ALLY, 4, 3, 20),
			1, "Blessing", Faction.ALLY, (byte)1, 3, 2, 1, (byte)2, (byte)3, Ints(7, 1), 0, true, tm1 ? times : none);
	}

	[Fact]
	public void TheThreeSaveFormatsReadBackAndTheNewestRoundTrips() {
		SystemRegistry reg = Registry();
		foreach (string format in new[] { "TM_01", "TM_02", "TM_03" }) {
			GameSavesEntry e = new GameSavesEntry();
			// Reading only the entry header finds no times in TM_01, so its playtime is 0; the
			// full load still restores 600 and 60.
			reg.pm.LoadGameSavesEntry(new BinaryReader(new MemoryStream(OldSave(format))), e);
			Assert.Equal("3 4 Tutorial 500 1 " + (format == "TM_01" ? 0 : 600) + " " + (format == "TM_03" ? "Tutorial - info" : ""),
				e.fileId + " " + e.runningNo + " " + e.campaignName + " " + e.silver + " " + e.accomplishedScenarios + " " + e.playtime + " " + e.campaignInfo);
			// Silver is static, so it is zeroed first to show that the load itself sets 500.
			Char.SetSilver(0);
			Assert.NotNull(reg.pm.LoadFromByteArray(OldSave(format)));
			Char aldo = reg.allyPool.GetCharByName("Aldo");
			Assert.Equal("Aldo 66 3 " + (format == "TM_03"), aldo.GetDisplayName() + " " + aldo.GetHP() + " " + aldo.focus.GetLevel(CharFocus.HP) + " " + aldo.IsFacingWest());
			// The same registry serves every format, so a character list size of 2 on each pass
			// shows that a load replaces what the previous one left.
			Assert.Equal("1 2 4,2 500 600 60 2 2 2", reg.sm.GetScenId() + " " + reg.sm.GetTurnNo() + " " + reg.cursor.GetX() + "," + reg.cursor.GetY() + " " + Char.GetSilver()
				+ " " + reg.gameTimeSecondsCampaign + " " + reg.gameTimeSecondsScenario + " " + reg.noOfRetreats + " " + reg.charList.GetSize() + " " + reg.sm.collectedChests.Count);
		}
		// Both stamps are set to now so that the play times written back stay at the loaded 600
		// and 60, which the byte comparison expects.
		reg.timestampAtReload = reg.timestampAtScenarioStart = DateTime.Now;
		Assert.Equal(Body(OldSave("TM_03")), Body(reg.pm.GetByteArrayForSaving(4, 3, "Tut", 1, 2, reg.tileGrid, "Tutorial - info")));
	}

	private static string Slots(FlexList saves) {
		string s = string.Empty;
		foreach (GameSavesEntry e in saves) {
			s += e.fileId + ":" + e.runningNo + " ";
		}
		return s.Trim();
	}

	[Fact]
	public void SaveGamesAreListedNewestFirstWithTheAutosavesOnTop() {
		GameSavesList list = new GameSavesList();
		list.SetSaveCounter(0);
		// File 1 is added twice; the second time it changes its entry and takes running number 3,
		// while autosaves get fixed numbers near 999999999 that sort them on top.
		foreach (int fileId in new[] { GameSavesList.FILE_ID_AUTOSAVE, 1, 2, GameSavesList.FILE_ID_AUTOSAVE_TURN, GameSavesList.FILE_ID_SUSPENSION, 1 }) {
			list.AddOrChangeEntry(new SystemRegistry(), GameSavesList.MODE_LOCAL, fileId, -1, "t", "Tutorial", 1, 100, 0, 0, 0, 0);
		}
		try {
			// Load mode lists newest first and hides the suspension save; the turn autosave, -2,
			// only appears with scum loading on.
			Assert.Equal("0:999999997 1:3 2:2", Slots(list.GetSaveGames(GameSavesList.MODE_LOAD, GameSavesList.MODE_LOCAL)));
			GameOptions.flagScumLoading = 1;
			Assert.Equal("-2:999999999 0:999999997 1:3 2:2", Slots(list.GetSaveGames(GameSavesList.MODE_LOAD, GameSavesList.MODE_LOCAL)));
			// Save mode drops the autosaves and puts a 4:4 entry ahead of the real saves.
			Assert.Equal("4:4 1:3 2:2", Slots(list.GetSaveGames(GameSavesList.MODE_SAVE, GameSavesList.MODE_LOCAL)));
		} finally {
			// Restores the static flag so that other tests see scum loading off.
			GameOptions.flagScumLoading = 0;
		}
	}
}
