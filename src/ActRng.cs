using UnityEngine;

/// <summary>
/// Attack ranges by SPM.RANGETYPE, in steps along rows and columns: self 0, adjacent 1, near 1 to 2,
/// far 2 to 3 (no shot at an adjacent unit), line 1 to 3 in the same row or column.
/// </summary>
public static class ActRng {
	private static readonly int[] MIN = { 0, 1, 1, 2, 1 };
	private static readonly int[] MAX = { 0, 1, 2, 3, 3 };

	public static int GetMaxRange(int rangeType) {
		return MAX[rangeType];
	}

	public static bool IsInRange(Coord from, Coord to, int rangeType) {
		int d = from.GetDistance(to);
		if (rangeType == (int)SPM.RANGETYPE.line && from.GetX() != to.GetX() && from.GetY() != to.GetY()) {
			return false;
		}
		return d >= MIN[rangeType] && d <= MAX[rangeType];
	}
}
