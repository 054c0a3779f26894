/// <summary>
/// A list of grid positions without duplicates.
/// </summary>
public class CoordList : FlexList {
	public CoordList() {
	}

	public Coord GetFirst() {
		return (Coord)items[0];
	}

	public Coord GetCoord(int index) {
		return (Coord)items[index];
	}

	public bool IsEmpty() {
		return items.Count == 0;
	}

	public bool Contains(int x, int y) {
		// Matches by value because Coord.Equals compares x and y, so a new Coord finds an equal
		// stored one.
		return items.Contains(new Coord(x, y));
	}

	public void Add(int x, int y) {
		// Skips a tile already listed, so each tile appears once.
		if (!Contains(x, y)) {
			items.Add(new Coord(x, y));
		}
	}
}
