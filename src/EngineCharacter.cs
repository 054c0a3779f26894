using UnityEngine;

/// <summary>
/// The battle rules around the characters: the unit in action, attacks, adjacency, line of sight
/// and walkable tiles.
/// </summary>
public class EngineCharacter : IEngineCharacter {
	private SystemRegistry mReg;

	public EngineCharacter(SystemRegistry reg) {
		mReg = reg;
	}

	public void Attack(Char attacker, Char target, int atk, int atkType, int effectId) {
		throw new System.NotImplementedException();
	}

	public bool CanAttack(Char attacker, Char target) {
		throw new System.NotImplementedException();
	}

	public Char GetActionChar() {
		throw new System.NotImplementedException();
	}

	public Coord GetActionCharOrigCoord() {
		throw new System.NotImplementedException();
	}

	public Char GetAdjacentCharacter(Coord pos, int n) {
		throw new System.NotImplementedException();
	}

	public Char GetCharacterCursored() {
		throw new System.NotImplementedException();
	}

	public bool IsFreeLineOfSight(Coord from, Coord to) {
		throw new System.NotImplementedException();
	}

	public bool IsWalkable(int x, int y) {
		throw new System.NotImplementedException();
	}

	public string ReplaceCharNames(string text) {
		throw new System.NotImplementedException();
	}

	public void SetActionChar(Char chr) {
		throw new System.NotImplementedException();
	}

	public void SetPosition(Char chr, int x, int y) {
		throw new System.NotImplementedException();
	}
}
