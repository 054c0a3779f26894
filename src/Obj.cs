/// <summary>
/// A battlefield object: an outpost of a faction, a pillar or a treasure chest, on one tile.
/// </summary>
public class Obj {
	public const byte TYPE_OUTPOST_ALLY = 1;
	public const byte TYPE_OUTPOST_NEUTRAL = 3;
	public const byte TYPE_PILLAR = 4;
	public const byte TYPE_TREASURE = 5;

	private byte type;
	private string info;
	private int x;
	private int y;

	public Obj(byte type, string info, int x, int y) {
		this.type = type;
		this.info = info;
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// The object's own type (one of the TYPE_ constants), not the .NET type.
	/// </summary>
	public new byte GetType() {
		return type;
	}

	/// <summary>
	/// Free text: a treasure chest's content, for instance.
	/// </summary>
	public string GetInfo() {
		return info;
	}

	public int GetX() {
		return x;
	}

	public int GetY() {
		return y;
	}

	public bool IsOutpost() {
		return type >= TYPE_OUTPOST_ALLY && type <= TYPE_OUTPOST_NEUTRAL;
	}
}
