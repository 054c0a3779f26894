using UnityEngine;

/// <summary>
/// The battlefield's tiles. Columns and rows start at 1; tile (c, r) has its centre at world
/// (c - 0.5, -(r - 0.5), 0), so the grid lies on the plane z = 0 with row 1 at the top.
/// A tile value of 0 is blocked, any other value walkable.
/// </summary>
public class TileGrid {
	private SystemRegistry mReg;
	private int[,] tiles;	// [row, column], both from 0

	public TileGrid(SystemRegistry reg, int[,] tiles) {
		this.mReg = reg;
		this.tiles = tiles;
	}

	public int GetColsCount() {
		return tiles.GetLength(1);
	}

	public int GetRowsCount() {
		return tiles.GetLength(0);
	}

	public bool IsInside(int x, int y) {
		return x >= 1 && y >= 1 && x <= GetColsCount() && y <= GetRowsCount();
	}

	public bool IsWalkable(int x, int y) {
		return IsInside(x, y) && tiles[y - 1, x - 1] != 0;
	}

	public Vector3 GetWorldPosition(int x, int y) {
		return new Vector3(x - 0.5f, -(y - 0.5f), 0f);
	}

	/// <summary>
	/// The tile under a point of the battlefield plane; it may lie outside the grid.
	/// </summary>
	public Coord GetHitPosition(RaycastHit hit) {
		return new Coord(Mathf.FloorToInt(hit.point.x) + 1, Mathf.FloorToInt(-hit.point.y) + 1);
	}
}
