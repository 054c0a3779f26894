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
}
