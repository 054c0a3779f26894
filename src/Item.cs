/// <summary>
/// An item of a type and level, with its slot, price, attribute bonuses and colour.
/// </summary>
public class Item {
	public string name;
	public byte type;
	public byte lvl;
	public int slot;
	public int price;
	public int atk;
	public int def;
	public int hp;
	public int atkType;
	public int color;
	public bool flagEquipped;

	public Item(string name, byte type, byte lvl, int slot, int price, int atk, int def, int hp, int atkType, int color) {
		this.name = name;
		this.type = type;
		this.lvl = lvl;
		this.slot = slot;
		this.price = price;
		this.atk = atk;
		this.def = def;
		this.hp = hp;
		this.atkType = atkType;
		this.color = color;
	}

	public int GetColor() {
		return color;
	}
}
