/*
 * Runs the campaign flow from the main menu, the camp, the mercenary market and the map through
 * scripted sessions, and tests campaign records, campaign files and hiring directly. The session
 * tests start from PlaySession.Camp, which opens a campaign's camp, or from a bare session at the
 * main menu. MapEndsTheCampaignWhenNoScenarioIsLeft edits a real save file between two sessions
 * that share one data directory. The rule tests build CampaignRecord objects in code or read the
 * campaign files through Campaigns. Silver is a static on Char, so hiring tests set it explicitly.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Shared state")]
public class CampaignTests {
	[Fact]
	public void NewCampaignListsTheCampaignsAndStartsTheChosenOne() {
		using (PlaySession s = new PlaySession()) {
			s.Tap("text \"Highscore\"");
			Assert.Contains("text \"Tutorial\"", s.Screen);
			Assert.DoesNotContain("The Border War", s.Screen);
			s.Tap("text \"Tutorial\"");
			Assert.Contains("text \"Start the main campaign by using the Menu button below.\"", s.Screen);
			Assert.DoesNotContain("Logo", s.Screen);
			Assert.DoesNotContain("star_twinkle", s.Screen);
		}
	}

	[Fact]
	public void AllyCampShowsTheCampaignState() {
		using (PlaySession s = PlaySession.Camp()) {
			foreach (string t in new[] { "Victories: 0", "Defeats: 0", "Retreats: 0", "Silver: 1000", "Play Time 0:00" }) {
				Assert.Contains("text \"" + t + "\"", s.Screen);
			}
			Assert.DoesNotContain("Start the main campaign", s.Screen);
			Assert.Contains("sprite question_mark.png frame 2", s.Screen);
			Assert.Contains("\"New\"", s.Screen);
			Assert.Contains("\"New 2\"", s.Screen);
			s.Tap("sprite panel_camp.png frame 3");
			s.Tap("text \"Back\"");
			Assert.Contains("text \"Victories: 0\"", s.Screen);
			Assert.DoesNotContain("new.png", s.Screen);
		}
	}

	[Fact]
	public void MainMenuButtonReturnsToTheMainMenu() {
		// Saves into the first empty slot. Hiring Xavi then takes 130, so silver falls from 1000
		// to 870. A new Border War campaign after a difficulty change starts again at 1000, and
		// the save screen shows the minimum difficulty.
		using (PlaySession s = PlaySession.Camp().Taps("sprite icon_save.png", "[ Empty ]", "Cancel")) {
			s.Tap("sprite panel_camp.png frame 3");
			s.Tap("text \"Priest   Lv.1   Xavi\"");
			s.Tap("\"Yes\"");
			s.Tap("text \"Back\"");
			Assert.Contains("text \"Silver: 870\"", s.Screen);
			s.Tap("sprite icon_menu.png");
			Assert.Contains("text \"New Campaign\"", s.Screen);
			Assert.Contains("Logo", s.Screen);
			s.Taps("Options", "Difficulty", "sprite img_options.png");
			s.Tap("text \"New Campaign\"");
			s.Tap("text \"The Border War\"");
			Assert.Contains("text \"Silver: 1000\"", s.Screen);
			s.Taps("sprite icon_save.png", "[ Empty ]");
			Assert.Contains("Min. difficulty: 4", s.Screen);
		}
	}

	[Fact]
	public void UnitsListReleasesAUnitBelowTheLimit() {
		using (PlaySession s = new PlaySession()) {
			s.Tap("text \"Options\"");
			// Difficulty is tapped twice before the campaign starts. At that setting the limit is
			// 24, and Border War already starts with 24 units.
			s.Tap("text \"Difficulty");
			s.Tap("text \"Difficulty");
			s.Tap("sprite img_options.png");
			s.Tap("text \"New Campaign\"");
			s.Tap("text \"The Border War\"");
			s.Tap("sprite panel_camp.png frame 3");
			s.Tap("text \"Priest   Lv.1   Xavi\"");
			s.Tap("\"Yes\"");
			s.Tap("text \"Back\"");
			s.Tap("sprite panel_camp.png frame 1");
			// Hiring Xavi made 25 units, so the map refuses to open until one is released.
			Assert.Contains("text \"Unit limit reached (24). Release some / mercs first.\"", s.Screen);
			s.Send("tap 0.5 0.5");
			s.Tap("sprite panel_camp.png frame 0");
			Assert.Contains("text \"25/24\"", s.Screen);
			Assert.DoesNotContain("Vik", s.Screen);
			// Scrolls the list to its end, where Xavi was added.
			s.Send("wheel -30");
			Assert.Contains("text \"Priest   Lv.1   Xavi\"", s.Screen);
			s.Tap("text \"Priest   Lv.1   Xavi\"");
			Assert.Contains("text \"Release Xavi? The unit leaves your / army for good.\"", s.Screen);
			s.Tap("\"Yes\"");
			Assert.Contains("text \"24/24\"", s.Screen);
			Assert.DoesNotContain("Xavi", s.Screen);
			s.Tap("text \"Back\"");
			s.Tap("sprite panel_camp.png frame 1");
			Assert.Contains("sprite map_bor.png", s.Screen);
		}
	}

	[Fact]
	public void MercenaryMarketHiresWhileTheSilverLasts() {
		// Wulf costs 600, so silver goes from 1000 to 400. Yara then leaves 140, which is too
		// little for Zeno, who stays on offer. The 24 starting units plus two hires give 26 of the
		// 36 allowed here.
		using (PlaySession s = PlaySession.Camp()) {
			s.Tap("sprite panel_camp.png frame 3");
			Assert.Contains("text \"Mercenary Market\"", s.Screen);
			Assert.Contains("text \"Knight   Lv.3   Wulf\"", s.Screen);
			Assert.Contains("sprite elite.png", s.Screen);
			Assert.Contains("text \"600\" orange", s.Screen);
			s.Tap("text \"Knight   Lv.3   Wulf\"");
			s.Tap("\"Yes\"");
			Assert.Contains("text \"Silver: 400\"", s.Screen);
			Assert.DoesNotContain("Wulf", s.Screen);
			s.Tap("text \"Mage     Lv.2   Yara\"");
			s.Tap("\"Yes\"");
			s.Tap("text \"Archer   Lv.2   Zeno\"");
			s.Tap("\"Yes\"");
			Assert.Contains("text \"Not enough silver to hire Zeno.\"", s.Screen);
			s.Send("tap 0.5 0.5");
			Assert.Contains("text \"Archer   Lv.2   Zeno\"", s.Screen);
			s.Tap("text \"Back\"");
			Assert.Contains("text \"Silver: 140\"", s.Screen);
			s.Tap("sprite panel_camp.png frame 0");
			Assert.Contains("text \"26/36\"", s.Screen);
		}
	}

	[Fact]
	public void MapListsTheScenariosAndStartsTheTappedOne() {
		using (PlaySession s = PlaySession.Camp()) {
			s.Tap("sprite panel_camp.png frame 1");
			// The map lists the open scenario numbers. Cancel returns to the camp, and the marker
			// starts a battle.
			Assert.Contains("sprite map_bor.png", s.Screen);
			Assert.Contains("text \"1\" white", s.Screen);
			Assert.Contains("text \"Lv.1\"", s.Screen);
			s.Tap("text \"Cancel\"");
			Assert.Contains("text \"Victories: 0\"", s.Screen);
			s.Tap("sprite panel_camp.png frame 1");
			s.Tap("sprite map_marker.png");
			Assert.DoesNotContain("map_bor.png", s.Screen);
			Assert.DoesNotContain("Victories", s.Screen);
		}
	}

	/// <summary>
	/// A camp save of The Border War changed so that every scenario but the repeatable Arena (4) is
	/// won, as after the last battle; loaded, the map ends the campaign.
	/// </summary>
	[Fact]
	public void MapEndsTheCampaignWhenNoScenarioIsLeft() {
		// The campaign is saved into slot 1, and the body of the using block is empty, so the
		// session is only opened and disposed.
		string dir = PlaySession.NewDataDir(), file = Path.Combine(dir, "game1.sav");
		using (PlaySession.Camp("The Border War", dir).Taps("sprite icon_save.png", "[ Empty ]")) {
		}
		// Rewrites the save field by field. Each Read has a matching Write, and BinaryWriter
		// writes strings with the same length prefix that ReadString reads, so copied fields stay
		// byte for byte. If the save layout changes, these reads go out of step.
		BinaryReader br = new BinaryReader(new MemoryStream(File.ReadAllBytes(file)));
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		bw.Write(br.ReadString()); bw.Write(br.ReadInt32()); bw.Write(br.ReadInt32());
		bw.Write(br.ReadString()); bw.Write(br.ReadString()); bw.Write(br.ReadString());
		bw.Write(br.ReadString()); bw.Write(br.ReadInt32()); bw.Write(br.ReadBoolean());
		for (int i = 0; i < 4; i++) {
			bw.Write(br.ReadInt32());
		}
		// Two Int32 values are dropped and replaced with 5. The second is the length of the list
		// of five ids that follows.
		br.ReadInt32();
		bw.Write(5);
		bw.Write(br.ReadInt64()); bw.Write(br.ReadInt64());
		br.ReadInt32();
		bw.Write(5);
		foreach (int id in new[] { 1, 2, 3, 5, 9 }) {
			bw.Write(id);
		}
		// ReadBytes returns only the bytes that are left, so this copies the rest of the file as
		// long as it is under a million bytes.
		bw.Write(br.ReadBytes(1000000));
		File.WriteAllBytes(file, ms.ToArray());
		// Loads slot 1 and opens the map, which offers to end the campaign instead of showing a
		// marker. "No" stays in the camp with 5 victories. The map opened again with "Yes" shows
		// only the repeatable scenario 4.
		using (PlaySession s = new PlaySession(dir).Taps("Load Game", "#1 ", "sprite panel_camp.png frame 1")) {
			Assert.Contains("text \"The border is safe again.", s.Screen);
			Assert.DoesNotContain("map_marker.png", s.Screen);
			s.Taps("\"No\"");
			Assert.Contains("text \"Victories: 5\"", s.Screen);
			s.Taps("sprite panel_camp.png frame 1", "\"Yes\"");
			Assert.Contains("sprite map_marker.png", s.Screen);
			Assert.Contains("text \"4\"", s.Screen);
		}
	}

	//----------------------------------------
	// rules
	//----------------------------------------
	private static string Ids(FlexList scenarios) {
		// Space-separated ids in the list's order. An empty list gives an empty string.
		string ids = string.Empty;
		foreach (ScenarioRecord r in scenarios) {
			ids += r.id + " ";
		}
		return ids.Trim();
	}

	[Fact]
	public void ScenariosBecomeAvailableByTheirRules() {
		CampaignRecord cr = new CampaignRecord("The Border War", "Bor", "map_bor.png", 20, 10, "end");
		// The second argument is the scenario that must be won first: 2 and 3 follow 1, 4 and 5
		// follow 2, and 9 follows 5.
		cr.AddScenario(1, 0, "a", 1, ScenarioRecord.TYPE_MAIN_STORY, 0, 0);
		cr.AddScenario(2, 1, "b", 2, ScenarioRecord.TYPE_MAIN_STORY, 0, 0);
		cr.AddScenario(3, 1, "c", 3, ScenarioRecord.TYPE_BONUS_ONCE, 0, 0);
		cr.AddScenario(4, 2, "d", 0, ScenarioRecord.TYPE_BONUS_REPEAT, 0, 0);
		cr.AddScenario(5, 2, "e", 4, ScenarioRecord.TYPE_MAIN_STORY, 0, 0);
		cr.AddScenario(9, 5, "f", 5, ScenarioRecord.TYPE_MAIN_STORY_BOTTLENECK, 0, 0);
		Assert.Equal("1", Ids(cr.GetScenariosAvailable(cr, false)));
		// The same record with true as the second argument lists nothing here.
		Assert.Equal(string.Empty, Ids(cr.GetScenariosAvailable(cr, true)));
		cr.SetScenarioAccomplished(1);
		Assert.Equal("2 3", Ids(cr.GetScenariosAvailable(cr, false)));
		cr.SetScenarioAccomplished(2);
		cr.SetScenarioAccomplished(5);
		// the bottleneck waits while another than a repeatable scenario is open
		Assert.Equal("3 4", Ids(cr.GetScenariosAvailable(cr, false)));
		cr.SetScenarioAccomplished(3);
		cr.SetScenarioAccomplished(4);
		// With 3 won, the bottleneck 9 opens, and the repeatable 4 stays listed even after being
		// won.
		Assert.Equal("4 9", Ids(cr.GetScenariosAvailable(cr, false)));
		cr.SetScenarioAccomplished(9);
		// only repeatable ones left: none until the campaign is marked finished
		Assert.Equal(string.Empty, Ids(cr.GetScenariosAvailable(cr, false)));
		cr.flagFinishedCampaign = true;
		Assert.Equal("4", Ids(cr.GetScenariosAvailable(cr, false)));
	}

	[Fact]
	public void CampaignsAndCampAreReadFromTheirFiles() {
		SystemRegistry reg = new SystemRegistry();
		reg.factory = new GameObject("PrefabFactory").AddComponent<PrefabFactory>();
		reg.cmps = new Campaigns(reg);
		// Campaigns are listed in file order, tutorial first.
		Assert.Equal("Tut Bor", ((CampaignRecord)reg.cmps.GetCampaigns()[0]).id + " " + ((CampaignRecord)reg.cmps.GetCampaigns()[1]).id);
		Assert.Equal("1 6 7", Ids(reg.cmps.GetCampaignRecord("Tut").GetScenarioRecords()));
		CampaignRecord bor = reg.cmps.GetCampaignRecord("Bor");
		Assert.Equal("map_bor.png", bor.mapName);
		Assert.Equal("The Border War", bor.GetName());
		Assert.Equal("1 2 3 4 5 9", Ids(bor.GetScenarioRecords()));
		reg.sm = new ManagerScenario(reg);
		// Setting up Border War creates its 24 starting units.
		reg.sm.CreateScenario("Bor", 0, false);
		Assert.Equal(24, reg.sm.units.Count);
		reg.sm.ProcessEvents(GameEvent.EVT_NEW_SCENARIO);
		// Two new-scenario events leave four hirable mercs and raise the new-merc flag. Wulf is
		// the fourth, with class id 5, level 3 and elite level 1.
		reg.sm.ProcessEvents(GameEvent.EVT_NEW_SCENARIO);
		Assert.Equal(4, bor.GetHirableMercs().Count);
		Assert.True(reg.sm.flagNewMercenaryAvailable);
		MercRecord wulf = (MercRecord)bor.GetHirableMercs()[3];
		Assert.Equal("Wulf 5 3 1", wulf.name + " " + wulf.classId + " " + wulf.lvl + " " + wulf.eliteLvl);
	}

	[Fact]
	public void HiringNeedsTheSilver() {
		SystemRegistry reg = new SystemRegistry();
		reg.items = new ManagerItems(reg);
		reg.allyPool = new CharPool(reg, Char.TEAM_ALLY);
		CampaignRecord cr = new CampaignRecord("c", "c", "m", 1, 1, "f");
		cr.AddHirableMerc(CharClassIds.CLASS_ID_KNIGHT, "Wulf", "Wulf", 3, 1, 50, false, false);
		MercRecord wulf = (MercRecord)cr.GetHirableMercs()[0];
		// A level 3 elite knight costs 600.
		Assert.Equal(600, PanelMercenaryMarket.GetPrice(reg, wulf));
		Char.SetSilver(599);
		// With one silver short, the hire fails and leaves the silver, the pool and the merc list
		// unchanged.
		Assert.False(PanelMercenaryMarket.Hire(reg, cr, wulf));
		Assert.Equal(599, Char.GetSilver());
		Assert.Equal(0, reg.allyPool.GetSize());
		Assert.Equal(1, cr.GetHirableMercs().Count);
		Char.SetSilver(600);
		// Exactly the price is enough. The merc moves from the list into the ally pool with the 50
		// experience given to AddHirableMerc.
		Assert.True(PanelMercenaryMarket.Hire(reg, cr, wulf));
		Assert.Equal(0, Char.GetSilver());
		Assert.Equal(0, cr.GetHirableMercs().Count);
		Char chr = reg.allyPool.GetCharByName("Wulf");
		Assert.Equal("5 3 1 50", chr.GetClassId() + " " + chr.GetLvl() + " " + chr.GetEliteLvl() + " " + chr.GetExp());
	}
}
