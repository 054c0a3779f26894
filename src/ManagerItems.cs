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
	public int GetAttributeDelatColor(Char chr, Item item) {
		throw new System.NotImplementedException();
	}
	public string GetAttributeDeltaInfo(Char chr, Item item) {
		throw new System.NotImplementedException();
	}
	public Char GetCharNameForItemImprovement(FlexList chars, Item item) {
		throw new System.NotImplementedException();
	}
	public Item GetItem(byte type, byte lvl) {
		if (type == 0 || type >= NAMES.Length || lvl < 1) {
			return null;
		}
		return new Item(NAMES[type] + " " + lvl, type, lvl, SLOTS[type], PRICES[type] * lvl, ATK[type] * lvl, DEF[type] * lvl, HP[type] * lvl, ATK_TYPES[type], lvl >= MAX_ITEM_LVL ? GameConfiguration.COLOR_PURPLE : FontColor.COLOR_UTILITY);
	}
	public string GetItemInfo(Item item) {
		throw new System.NotImplementedException();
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
