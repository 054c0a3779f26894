using UnityEngine;

public static class CharFactory {
	public static Char Create(SystemRegistry reg, bool a, byte classId, int lvl, string firstName, string displayName, int x, int y, int faction, bool anonymous, int eliteLvl, bool isSummoned, bool b, int lvl2) {
		throw new System.NotImplementedException();
	}
	public static CharClassSpecification GetCharClassSpecification(SystemRegistry reg, byte classId) {
		throw new System.NotImplementedException();
	}
}
