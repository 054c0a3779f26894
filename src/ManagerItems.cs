using System.IO;
using UnityEngine;

public class ManagerItems {
	public ManagerItems(SystemRegistry reg) {
	}
	public void EquipItem(Char chr, byte type, byte lvl) {
		throw new System.NotImplementedException();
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
		throw new System.NotImplementedException();
	}
	public string GetItemInfo(Item item) {
		throw new System.NotImplementedException();
	}
	public int GetItemQuality(Item item) {
		throw new System.NotImplementedException();
	}
	public int GetItemSlot(Item item) {
		throw new System.NotImplementedException();
	}
	public bool IsOptimizedBestStats(Char chr) {
		throw new System.NotImplementedException();
	}
	public void LoadInventoryItems(BinaryReader br) {
		throw new System.NotImplementedException();
	}
	public void SaveInventoryItems(BinaryWriter bw) {
		throw new System.NotImplementedException();
	}
}
