using System;

/// <summary>
/// A grid position; columns and rows start at 1.
/// </summary>
public class Coord {
	private int x;
	private int y;

	public Coord(int x, int y) {
		this.x = x;
		this.y = y;
	}

	public int GetX() {
		return x;
	}

	public int GetY() {
		return y;
	}

	public void Set(int x, int y) {
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Number of steps between two tiles when moving only along rows and columns.
	/// </summary>
	public int GetDistance(Coord other) {
		return Math.Abs(x - other.x) + Math.Abs(y - other.y);
	}

	public override bool Equals(object o) {
		Coord c = o as Coord;
		return c != null && c.x == x && c.y == y;
	}

	public override int GetHashCode() {
		return x * 1000 + y;
	}
}
