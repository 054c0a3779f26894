using System.IO;
using UnityEngine;

/// <summary>
/// The item table and the party's inventory. An item's quality (attack and defence weigh most)
/// decides which of two items for a slot is better.
/// </summary>
public class ManagerItems {
	public const int MAX_ITEM_LVL = 3;

	// per item type (index = type; 0 is the empty slot): name, slot, price per level, attack, defence
	// and HP per level, attack type
	private static readonly string[] NAMES = { null, "Sword", "Bow", "Staff", "Holy Mace", "Leather Armour", "Plate Armour", "Shield", "Amulet" };
	private static readonly int[] SLOTS = { 0, 0, 0, 0, 0, 1, 1, 2, 3 };
	private static readonly int[] PRICES = { 0, 120, 120, 120, 200, 100, 180, 90, 150 };
	private static readonly int[] ATK = { 0, 2, 2, 2, 1, 0, 0, 0, 0 };
	private static readonly int[] DEF = { 0, 0, 0, 0, 0, 1, 2, 1, 0 };
	private static readonly int[] HP = { 0, 0, 0, 0, 0, 0, 0, 0, 5 };
	private static readonly int[] ATK_TYPES = { 0, 0, 0, 0, (int)Battle.ATKTYPE.HOLY, 0, 0, 0, 0 };

	private SystemRegistry mReg;
	private FlexList inventory = new FlexList();	// Item, the party's unequipped items

	public ManagerItems(SystemRegistry reg) {
		mReg = reg;
	}

	public FlexList GetInventory() {
		return inventory;
	}

	public static int GetNoOfItemTypes() {
		return NAMES.Length;
	}

	/// <summary>
	/// The class's weapon at level 1: a bow for archers, a staff for mages and priests, else a sword.
	/// </summary>
	public void EquipDefaultItems(Char chr) {
		byte classId = chr.GetClassId();
		byte weapon = (byte)(classId == CharClassIds.CLASS_ID_ARCHER ? 2 : (classId == CharClassIds.CLASS_ID_MAGE || classId == CharClassIds.CLASS_ID_PRIEST) ? 3 : 1);
		EquipItem(chr, weapon, 1);
	}

	/// <summary>
	/// Puts the item into its slot; type 0 (an empty slot) changes nothing.
	/// </summary>
	public void EquipItem(Char chr, byte type, byte lvl) {
		Item item = GetItem(type, lvl);
		if (item != null) {
			chr.equipment[item.slot].type = type;
			chr.equipment[item.slot].lvl = lvl;
		}
	}
	/// <summary>
	/// Green when the item is better than what the unit has in its slot, red when worse.
	/// </summary>
	public int GetAttributeDeltaColor(Char chr, Item item) {
		int gain = GetQualityGain(chr, item);
		return gain > 0 ? FontColor.COLOR_POSITIVE : gain < 0 ? FontColor.COLOR_NEGATIVE : FontColor.COLOR_UTILITY;
	}
	/// <summary>
	/// How the unit's attributes change with the item instead of its slot's item; empty for none.
	/// </summary>
	public string GetAttributeDeltaInfo(Char chr, Item item) {
		Item old = GetEquippedItem(chr, item.slot);
		return old == null ? GetItemInfo(item) : GetAttributesInfo(item.atk - old.atk, item.def - old.def, item.hp - old.hp, false);
	}
	/// <summary>
	/// The unit whose slot the item improves most; null when it improves nobody's.
	/// </summary>
	public Char GetCharForItemImprovement(FlexList chars, Item item) {
		Char best = null;
		int bestGain = 0;
		for (int i = 0; i < chars.Count; i++) {
			int gain = GetQualityGain((Char)chars[i], item);
			if (gain > bestGain) {
				best = (Char)chars[i];
				bestGain = gain;
			}
		}
		return best;
	}
	public Item GetEquippedItem(Char chr, int slot) {
		return GetItem(chr.equipment[slot].type, chr.equipment[slot].lvl);
	}
	private int GetQualityGain(Char chr, Item item) {
		return GetItemQuality(item) - GetItemQuality(GetEquippedItem(chr, item.slot));
	}
	/// <summary>
	/// Equips an item of the inventory; the unit's item of that slot goes into the inventory.
	/// </summary>
	public void AssignItem(Char chr, Item item) {
		Item old = GetEquippedItem(chr, item.slot);
		inventory.Remove(item);
		EquipItem(chr, item.type, item.lvl);
		if (old != null) {
			inventory.Add(old);
		}
	}
	/// <summary>
	/// Equips the inventory's items where they improve the units most, until no item improves any.
	/// </summary>
	public void OptimizeEquipment(FlexList chars) {
		while (true) {
			Item bestItem = null;
			Char bestChr = null;
			int bestGain = 0;
			foreach (Item item in inventory) {
				Char chr = GetCharForItemImprovement(chars, item);
				if (chr != null && GetQualityGain(chr, item) > bestGain) {
					bestItem = item;
					bestChr = chr;
					bestGain = GetQualityGain(chr, item);
				}
			}
			if (bestItem == null) {
				return;
			}
			AssignItem(bestChr, bestItem);
		}
	}
	public bool BuyItem(Item item) {
		if (item.price > Char.GetSilver()) {
			return false;
		}
		Char.SetSilver(Char.GetSilver() - item.price);
		inventory.Add(GetItem(item.type, item.lvl));
		return true;
	}
	/// <summary>
	/// Brings SELL_PER_CENT of the price, rounded down as the sell list shows it.
	/// </summary>
	public void SellItem(Item item) {
		inventory.Remove(item);
		Char.SetSilver(Char.GetSilver() + item.price * GameConfiguration.SELL_PER_CENT / 100);
	}
	public Item GetItem(byte type, byte lvl) {
		if (type == 0 || type >= NAMES.Length || lvl < 1) {
			return null;
		}
		return new Item(NAMES[type] + " " + lvl, type, lvl, SLOTS[type], PRICES[type] * lvl, ATK[type] * lvl, DEF[type] * lvl, HP[type] * lvl, ATK_TYPES[type], lvl >= MAX_ITEM_LVL ? GameConfiguration.COLOR_PURPLE : FontColor.COLOR_UTILITY);
	}
	public string GetItemInfo(Item item) {
		return GetAttributesInfo(item.atk, item.def, item.hp, item.atkType == (int)Battle.ATKTYPE.HOLY);
	}
	private static string GetAttributesInfo(int atk, int def, int hp, bool holy) {
		string s = (atk != 0 ? " ATK " + atk.ToString("+0;-0") : "") + (def != 0 ? " DEF " + def.ToString("+0;-0") : "")
			+ (hp != 0 ? " HP " + hp.ToString("+0;-0") : "") + (holy ? " Holy" : "");
		return s.Trim();
	}
	public int GetItemQuality(Item item) {
		if (item == null) {
			return 0;
		}
		return (item.atk + item.def) * 10 + item.hp * 2 + (item.atkType == (int)Battle.ATKTYPE.HOLY ? 5 : 0);
	}
	public int GetItemSlot(Item item) {
		return item.slot;
	}
	public bool IsOptimizedBestStats(Char chr) {
		for (int i = 0; i < inventory.Count; i++) {
			Item item = (Item)inventory[i];
			MiniItem equipped = chr.equipment[item.slot];
			if (GetItemQuality(item) > GetItemQuality(GetItem(equipped.type, equipped.lvl))) {
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// The inventory in a save: the number of items, then each item's type and level (bytes).
	/// </summary>
	public void LoadInventoryItems(BinaryReader br) {
		inventory.Clear();
		for (int i = br.ReadInt32(); i > 0; i--) {
			inventory.Add(GetItem(br.ReadByte(), br.ReadByte()));
		}
	}
	public void SaveInventoryItems(BinaryWriter bw) {
		bw.Write(inventory.Count);
		foreach (Item item in inventory) {
			bw.Write(item.type);
			bw.Write(item.lvl);
		}
	}
}
