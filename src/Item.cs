using UnityEngine;

public class Item {
	public bool flagEquipped;
	public int GetColor() {
		throw new System.NotImplementedException();
	}
	public string name;
	public int price;
	public byte type;
}
