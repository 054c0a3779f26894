/*
 * Checks items and the ally roster in two ways. Camp and battle screens are driven through
 * PlaySession and read back from the screen dump, and ManagerItems and CharPool are also called
 * directly on a bare registry. The direct tests build warriors that differ only in their sword.
 * They trace item quality, attribute deltas, equipment optimizing, silver and the saved inventory.
 */
using System.IO;
using Xunit;

/// <summary>
/// xUnit never runs classes of one named collection in parallel; these tests and SaveTests both
/// change static values such as Char's silver.
/// </summary>
[Collection("Shared state")]
public class ItemTests {
	[Fact]
	public void MerchantBuysAndSells() {
		using (PlaySession s = PlaySession.Camp()) {
			s.Tap("sprite panel_camp.png frame 2");
			Assert.Contains("text \"Silver: 1000\"", s.Screen);
			Assert.Contains("sprite up_down.png frame 0", s.Screen);
			s.Tap("text \"Sword 3\"");
			s.Tap("text \"Sword 3\"");
			// The numbers fit two purchases at 360 each, the price whose 20 % is the 72 offered
			// later: 1000 − 720 = 280, and 280 + 72 = 352 after the sale.
			Assert.Contains("text \"Silver: 280\"", s.Screen);
			Assert.Contains("text \"Sword 3\" dark grey", s.Screen);
			s.Tap("text \"Sell\"");
			Assert.Contains("text \"72\"", s.Screen);
			s.Tap("text \"Sword 3\"");
			Assert.Contains("text \"Silver: 352\"", s.Screen);
			s.Tap("text \"Back\"");
			Assert.Contains("sprite panel_camp.png", s.Screen);
			Assert.Contains("text \"Silver: 352\"", s.Screen);
		}
	}

	[Fact]
	public void EquipAssignsAnItemToAUnit() {
		using (PlaySession s = PlaySession.Camp()) {
			s.Tap("sprite panel_camp.png frame 2");
			s.Tap("text \"Sword 3\"");
			s.Tap("text \"Back\"");
			s.Tap("sprite panel_camp.png frame 4");
			Assert.Contains("text \"Equip for\"", s.Screen);
			s.Tap("text \"Sword 3\"");
			// Sword 3 gives ATK 6; the green ATK +4 is its gain over the current weapon, the same
			// +4 the direct test finds against Sword 1.
			Assert.Contains("text \"Equip Sword 3 (ATK +6)\"", s.Screen);
			Assert.Contains("text \"ATK +4\" green", s.Screen);
			s.Tap("text \"Next\"");
			Assert.Contains("text \"Page 2/2\"", s.Screen);
			Assert.Contains("text \"13\"", s.Screen);
			s.Tap("text \"Prev\"");
			s.Tap("text \"Tam\"");
			Assert.Contains("sprite dlg_yes.png", s.Screen);
			s.Tap("text \"Back\"");
			Assert.Contains("text \"Equipped\"", s.Screen);
			Assert.Contains("text \"Staff 1\"", s.Screen);
			Assert.Contains("text \"Obsolete\"", s.Screen);
			s.Tap("text \"Back\"");
			Assert.Contains("text \"Victories: 0\"", s.Screen);
		}
	}

	[Fact]
	public void TeamCheckSpendsFocusPointsAndPreparesTheTeam() {
		using (PlaySession s = PlaySession.Camp()) {
			Assert.Contains("sprite question_mark.png frame 2", s.Screen);
			// The team check puts Mira's free focus point on HP and turns the camp's question-mark
			// sprite from frame 2 to frame 0.
			s.Tap("sprite panel_camp.png frame 5");
			Assert.Contains("Mira: focus HP", s.Screen);
			s.Tap("text \"OK\"");
			Assert.Contains("sprite question_mark.png frame 0", s.Screen);
		}
	}

	[Fact]
	public void CharacterPanelsFromTheUnitsList() {
		using (PlaySession s = PlaySession.Camp()) {
			s.Tap("sprite panel_camp.png frame 0");
			s.Tap("text \"Details\"");
			s.Tap("Mira\"");
			Assert.Contains("text \"Archer   Level 2\"", s.Screen);
			Assert.Contains("sprite character_portraits_new.png frame 1", s.Screen);
			Assert.Contains("text \"Focus points: 1\"", s.Screen);
			// Spending Mira's single focus point raises HP focus to 2/3 and leaves 0 points.
			s.Tap("text \"+\"");
			Assert.Contains("text \"HP: focus 2/3\"", s.Screen);
			Assert.Contains("text \"Focus points: 0\"", s.Screen);
			s.Tap("text \"Items\"");
			Assert.Contains("text \"Weapon: Bow 1 / ATK +2\"", s.Screen);
			s.Tap("text \"Statistics\"");
			Assert.Contains("Kills: 0", s.Screen);
			s.Tap("text \"Back\"");
			s.Tap("text \"Back\"");
			s.Tap("sprite icon_menu.png");
			s.Tap("text \"Options\"");
			// Toggling Portraits and starting the campaign again switches the panel from
			// character_portraits_new.png to character_portraits.png.
			s.Tap("text \"Portraits - Off\"");
			s.Tap("sprite img_options.png");
			s.Tap("text \"New Campaign\"");
			s.Tap("text \"The Border War\"");
			s.Tap("sprite panel_camp.png frame 0");
			s.Tap("text \"Details\"");
			s.Tap("Mira\"");
			Assert.Contains("sprite character_portraits.png frame 1", s.Screen);
		}
	}

	[Fact]
	public void CharacterPanelsByALongTapOnTheBattlefield() {
		using (PlaySession s = new PlaySession()) {
			s.Tap("text \"New Campaign\"");
			s.Tap("text \"Tutorial\"");
			s.Tap("sprite panel_camp.png frame 1");
			s.Tap("sprite map_marker.png");
			s.Send("tap 0.5 0.5");
			s.Tap("text \"Skip\"");
			// holdcell is a long press on a cell; on the enemy Grub it opens his panel and hides
			// the battle controls until Back.
			s.Send("holdcell 8 3");
			Assert.Contains("text \"Grub\" white", s.Screen);
			Assert.DoesNotContain("End Turn", s.Screen);
			s.Tap("text \"Back\"");
			// After Back, a normal tap on the battlefield works again and offers Attack.
			s.Send("cell 3 3");
			Assert.Contains("text \"Attack\"", s.Screen);
		}
	}

	[Fact]
	public void RenamingAUnit() {
		using (PlaySession s = PlaySession.Camp()) {
			s.Tap("sprite panel_camp.png frame 0");
			s.Tap("text \"Details\"");
			s.Tap("Mira\"");
			s.Tap("text \"Mira\"");
			Assert.Contains("input \"Mira\" focused", s.Screen);
			// A backspace empties the field; OK on an empty name keeps the dialog open, and Cancel
			// keeps the old name.
			s.Send("type \\b");
			s.Tap("button \"OK\"");
			Assert.Contains("button \"OK\"", s.Screen);
			s.Send("type Zed");
			s.Tap("button \"Cancel\"");
			Assert.Contains("text \"Mira\"", s.Screen);
			s.Tap("text \"Mira\"");
			s.Send("type Mirabel");
			s.Tap("button \"OK\"");
			Assert.DoesNotContain("button", s.Screen);
			s.Tap("text \"Back\"");
			Assert.Contains("Archer   Lv.2   Mirabel\"", s.Screen);
		}
	}
	/// <summary>
	/// Wires only the item manager into a fresh registry, which is enough for creating warriors and
	/// for the item calls below.
	/// </summary>
	private static SystemRegistry NewRegistry() {
		SystemRegistry reg = new SystemRegistry();
		reg.items = new ManagerItems(reg);
		return reg;
	}

	/// <summary>
	/// Creates an allied warrior and equips item type 1, the "Sword n" line, at the given level, so
	/// tests can vary only the weapon.
	/// </summary>
	private static Char Warrior(SystemRegistry reg, string name, byte swordLvl) {
		Char chr = CharFactory.Create(reg, true, CharClassIds.CLASS_ID_WARRIOR, 1, name, name, 0, 0, Faction.ALLY, false, 0, false, true, 1);
		reg.items.EquipItem(chr, 1, swordLvl);
		return chr;
	}

	[Fact]
	public void QualityDecidesTheUnitAnItemSuitsBest() {
		SystemRegistry reg = NewRegistry();
		ManagerItems items = reg.items;
		FlexList pool = new FlexList();
		// With no candidates there is nobody to improve, so the result is null.
		Assert.Null(items.GetCharForItemImprovement(pool, items.GetItem(1, 2)));
		Char strong = Warrior(reg, "Strong", 3);
		Char weak = Warrior(reg, "Weak", 1);
		pool.Add(strong);
		pool.Add(weak);
		// a holy mace of the same attack beats the sword, a weaker one does not
		Assert.True(items.GetItemQuality(items.GetItem(4, 2)) > items.GetItemQuality(items.GetItem(1, 1)));
		Assert.True(items.GetItemQuality(items.GetItem(4, 1)) < items.GetItemQuality(items.GetItem(1, 1)));
		// Sword 2 improves only the weak warrior's Sword 1, and Sword 1 improves neither warrior;
		// type 8 goes to strong, the first one added.
		Assert.Same(weak, items.GetCharForItemImprovement(pool, items.GetItem(1, 2)));
		Assert.Null(items.GetCharForItemImprovement(pool, items.GetItem(1, 1)));
		Assert.Same(strong, items.GetCharForItemImprovement(pool, items.GetItem(8, 1)));
	}

	[Fact]
	public void AttributeDeltasAgainstTheSlotsItem() {
		SystemRegistry reg = NewRegistry();
		ManagerItems items = reg.items;
		Char chr = Warrior(reg, "A", 1);
		// A delta is the new item's value minus the slot's current one. Sword 3 (ATK 6) over Sword
		// 1 (ATK 2) gives +4, and mace 1 gives −1. An equal item yields an empty string in the
		// utility colour.
		Assert.Equal("ATK +4", items.GetAttributeDeltaInfo(chr, items.GetItem(1, 3)));
		Assert.Equal(FontColor.COLOR_POSITIVE, items.GetAttributeDeltaColor(chr, items.GetItem(1, 3)));
		Assert.Equal("ATK -1", items.GetAttributeDeltaInfo(chr, items.GetItem(4, 1)));
		Assert.Equal(FontColor.COLOR_NEGATIVE, items.GetAttributeDeltaColor(chr, items.GetItem(4, 1)));
		Assert.Equal("", items.GetAttributeDeltaInfo(chr, items.GetItem(1, 1)));
		Assert.Equal(FontColor.COLOR_UTILITY, items.GetAttributeDeltaColor(chr, items.GetItem(1, 1)));
		Assert.Equal("DEF +4", items.GetAttributeDeltaInfo(chr, items.GetItem(6, 2)));
		Assert.Equal("ATK +2 Holy", items.GetItemInfo(items.GetItem(4, 2)));
	}

	[Fact]
	public void OptimizingWithAShortInventory() {
		SystemRegistry reg = NewRegistry();
		ManagerItems items = reg.items;
		Char a = Warrior(reg, "A", 2), b = Warrior(reg, "B", 1), c = Warrior(reg, "C", 1);
		FlexList pool = new FlexList();
		pool.Add(a);
		pool.Add(b);
		pool.Add(c);
		items.GetInventory().Add(items.GetItem(1, 3));
		items.GetInventory().Add(items.GetItem(5, 1));
		// B and C start alike, and B, earlier in the pool, gets the sword; afterwards every unit
		// counts as optimized.
		items.OptimizeEquipment(pool);
		// the sword goes where it gains most (B), the armour to the first unit; nobody wants B's old sword
		Assert.Equal(2, a.equipment[0].lvl);
		Assert.Equal(3, b.equipment[0].lvl);
		Assert.Equal(1, c.equipment[0].lvl);
		Assert.Equal(5, a.equipment[1].type);
		Assert.Equal(0, b.equipment[1].type + c.equipment[1].type);
		Assert.Single(items.GetInventory());
		Assert.Equal("Sword 1", ((Item)items.GetInventory()[0]).name);
		Assert.True(items.IsOptimizedBestStats(a) && items.IsOptimizedBestStats(b) && items.IsOptimizedBestStats(c));
	}

	[Fact]
	public void BuyingSellingAndTheSavedInventory() {
		SystemRegistry reg = NewRegistry();
		ManagerItems items = reg.items;
		// Silver is static on Char, so the test sets it first instead of depending on earlier
		// tests.
		Char.SetSilver(100);
		// A failed purchase must change neither silver nor the inventory; Shield 1 then costs 90,
		// taking silver from 100 to 10.
		Assert.False(items.BuyItem(items.GetItem(1, 1)));
		Assert.Equal(100, Char.GetSilver());
		Assert.Empty(items.GetInventory());
		Assert.True(items.BuyItem(items.GetItem(7, 1)));
		Assert.Equal(10, Char.GetSilver());
		// 20 % of 137 rounds down to 27, as the sell list shows it
		Item odd = new Item("Odd", 7, 1, 2, 137, 0, 1, 0, 0, 0);
		items.GetInventory().Add(odd);
		// Selling adds 27 to the 10 left, giving 37, and removes the item, so only the shield is
		// saved.
		items.SellItem(odd);
		Assert.Equal(37, Char.GetSilver());
		MemoryStream ms = new MemoryStream();
		items.SaveInventoryItems(new BinaryWriter(ms));
		ManagerItems loaded = NewRegistry().items;
		// A second manager reads the stream back, which shows the inventory round-trips on its
		// own.
		loaded.LoadInventoryItems(new BinaryReader(new MemoryStream(ms.ToArray())));
		Assert.Equal("Shield 1", ((Item)loaded.GetInventory()[0]).name);
		Assert.Single(loaded.GetInventory());
	}

	[Fact]
	public void SortingTheAllyPool() {
		SystemRegistry reg = NewRegistry();
		CharPool pool = new CharPool(reg, Char.TEAM_ALLY);
		pool.Add(CharFactory.Create(reg, true, CharClassIds.CLASS_ID_MAGE, 2, "Cy", "Cy", 0, 0, Faction.ALLY, false, 0, false, true, 2));
		pool.Add(CharFactory.Create(reg, true, CharClassIds.CLASS_ID_ARCHER, 5, "Bo", "Bo", 0, 0, Faction.ALLY, false, 0, false, true, 5));
		pool.Add(CharFactory.Create(reg, true, CharClassIds.CLASS_ID_WARRIOR, 3, "Al", "Al", 0, 0, Faction.ALLY, false, 0, false, true, 3));
		// Algorithm 1 orders by the numbers 5, 3 and 2 given to Bo, Al and Cy at creation, highest
		// first; algorithm 0 orders by name.
		pool.ApplyCurrentSortAlgorithm(1);
		Assert.Equal("Bo Al Cy", pool.GetChar(0).GetFirstName() + " " + pool.GetChar(1).GetFirstName() + " " + pool.GetChar(2).GetFirstName());
		pool.ApplyCurrentSortAlgorithm(0);
		Assert.Equal("Al Bo Cy", pool.GetChar(0).GetFirstName() + " " + pool.GetChar(1).GetFirstName() + " " + pool.GetChar(2).GetFirstName());
	}
}
