/// <summary>
/// What a unit keeps of an equipped item: its type and level (type 0: the slot is empty), and the
/// class ability the item grants.
/// </summary>
public class MiniItem {
	public byte type;
	public byte lvl;
	public byte classAbility;
}
