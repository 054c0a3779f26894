/*
 * Battlefield operations on units: attack checks and attacks, line of sight and walkability tests,
 * placement, and tracking of the unit currently acting.
 */
using UnityEngine;

public interface IEngineCharacter {
	void Attack(Char attacker, Char target, int atk, int atkType, int effectId);
	bool CanAttack(Char attacker, Char target);
	Char GetActionChar();
	Coord GetActionCharOrigCoord();
	Char GetAdjacentCharacter(Coord pos, int n);
	Char GetCharacterCursored();
	bool IsFreeLineOfSight(Coord from, Coord to);
	bool IsWalkable(int x, int y);
	string ReplaceCharNames(string text);
	void SetActionChar(Char chr);
	void SetPosition(Char chr, int x, int y);
}
