/// <summary>
/// The objects on the battlefield.
/// </summary>
public class ObjList : FlexList {
	private SystemRegistry mReg;

	public ObjList(SystemRegistry reg) {
		mReg = reg;
	}

	public void Add(byte objType, string info, int x, int y) {
		Add(new Obj(objType, info, x, y));
	}

	public Obj Get(int x, int y) {
		foreach (Obj obj in items) {
			if (obj.GetX() == x && obj.GetY() == y) {
				return obj;
			}
		}
		return null;
	}

	/// <summary>
	/// The tiles of all objects of a type (Obj.TYPE_OUTPOST_ALLY is 1).
	/// </summary>
	public CoordList GetCoords(int objType) {
		CoordList coords = new CoordList();
		foreach (Obj obj in items) {
			if (obj.GetType() == objType) {
				coords.Add(obj.GetX(), obj.GetY());
			}
		}
		return coords;
	}

	private bool IsType(int x, int y, byte type) {
		Obj obj = Get(x, y);
		return obj != null && obj.GetType() == type;
	}

	public bool IsOutpost(int x, int y) {
		Obj obj = Get(x, y);
		return obj != null && obj.IsOutpost();
	}

	public bool IsOutpostAlly(int x, int y) {
		return IsType(x, y, Obj.TYPE_OUTPOST_ALLY);
	}

	public bool IsPillar(int x, int y) {
		return IsType(x, y, Obj.TYPE_PILLAR);
	}

	public bool IsTreasure(int x, int y) {
		return IsType(x, y, Obj.TYPE_TREASURE);
	}

	/// <summary>
	/// Loot (type -1: amount silver, else an item of the type at level amount) joins the chests
	/// collected, handed out after a victory; returns its text.
	/// </summary>
	public string Loot(Char chr, ChestContent content) {
		if (content.type < 0) {
			mReg.sm.collectedChests.Add(Reward.TYPE_SILVER, 0, content.amount);
			chr.statGoldLooted += content.amount;
		} else {
			mReg.sm.collectedChests.Add(Reward.TYPE_ITEM, content.type, content.amount);
			chr.statItemsLooted++;
		}
		return mReg.sm.collectedChests[mReg.sm.collectedChests.Count - 1].GetText(mReg);
	}

	/// <summary>
	/// The unit opens the chest on its tile; the chest's info holds its content: "type amount".
	/// </summary>
	public void LootTreasure(Char chr) {
		Obj obj = Get(chr.GetX(), chr.GetY());
		string[] content = obj.GetInfo().Split(' ');
		Remove(obj);
		chr.statChestsCollected++;
		mReg.game.SetTextUsedSPM(chr.GetDisplayName() + " finds " + Loot(chr, new ChestContent(int.Parse(content[0]), int.Parse(content[1]))));
	}
}
