using UnityEngine;

public static class ActRng {
	public static int GetMaxRange(int rangeType) {
		throw new System.NotImplementedException();
	}
	public static bool IsInRange(Coord from, Coord to, int rangeType) {
		throw new System.NotImplementedException();
	}
}
