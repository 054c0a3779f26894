using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The marked tiles of the battlefield: movement range (mReg.rangeTilesMov), attack or skill range
/// (mReg.rangeTilesSPMAttack), the affected area (mReg.affectedAreaTiles) and the selected unit's
/// tile; and the ways units walk.
/// </summary>
public class ManagerActionTiles {
	private SystemRegistry mReg;
	private Coord selectionTile;
	public bool flagGreyedOut;	// the ranges shown belong to a unit that cannot act

	public ManagerActionTiles(SystemRegistry reg) {
		mReg = reg;
	}

	private static Coord[] Neighbours(Coord c) {
		return new Coord[] { new Coord(c.GetX(), c.GetY() - 1), new Coord(c.GetX() + 1, c.GetY()), new Coord(c.GetX(), c.GetY() + 1), new Coord(c.GetX() - 1, c.GetY()) };
	}

	/// <summary>
	/// The tiles a unit reaches within its movement range over walkable tiles. Opponents block the
	/// way; buddies (units not at war) block it too unless GameOptions allows passing them.
	/// </summary>
	public CoordList GetMovementRange(Char chr) {
		CoordList range = new CoordList();
		List<int> steps = new List<int>();
		range.Add(chr.GetX(), chr.GetY());
		steps.Add(0);
		for (int i = 0; i < range.Count; i++) {
			if (steps[i] >= chr.GetMovRange()) {
				continue;
			}
			foreach (Coord n in Neighbours(range.GetCoord(i))) {
				if (!mReg.ce.IsWalkable(n.GetX(), n.GetY()) || range.Contains(n)) {
					continue;
				}
				Char other = mReg.charList.Get(n);
				if (other != null && (GameOptions.flagBlockingBuddies || Faction.IsWarBetween(other.GetFaction(), chr.GetFaction()))) {
					continue;
				}
				range.Add(n.GetX(), n.GetY());
				steps.Add(steps[i] + 1);
			}
		}
		return range;
	}

	/// <summary>
	/// A shortest way from one tile to another over the allowed tiles, without the start; null when
	/// there is none.
	/// </summary>
	public FlexList GetPath(Coord from, Coord to, CoordList allowed) {
		Dictionary<Coord, Coord> prev = new Dictionary<Coord, Coord>();
		List<Coord> queue = new List<Coord>();
		queue.Add(from);
		prev[from] = null;
		for (int i = 0; i < queue.Count && !prev.ContainsKey(to); i++) {
			foreach (Coord n in Neighbours(queue[i])) {
				if (allowed.Contains(n) && !prev.ContainsKey(n)) {
					prev[n] = queue[i];
					queue.Add(n);
				}
			}
		}
		if (!prev.ContainsKey(to) || to.Equals(from)) {
			return null;
		}
		FlexList path = new FlexList();
		for (Coord c = to; !c.Equals(from); c = prev[c]) {
			path.Insert(0, c);
		}
		return path;
	}

	public CoordList GetCoordsMovRange() {
		return mReg.rangeTilesMov;
	}

	private bool IsInAffectedZone(System.Predicate<Char> p) {
		foreach (Coord c in mReg.affectedAreaTiles) {
			Char chr = mReg.charList.Get(c);
			if (chr != null && p(chr)) {
				return true;
			}
		}
		return false;
	}
	public bool IsAllyInAffectedZone() {
		return IsInAffectedZone(c => c.IsAlly());
	}
	public bool IsBuddyInAffectedZone() {
		return IsInAffectedZone(c => !Faction.IsWarBetween(c.GetFaction(), mReg.ce.GetActionChar().GetFaction()));
	}
	public bool IsCharInAffectedZone() {
		return IsInAffectedZone(c => true);
	}
	public bool IsOpponentInAffectedZone(int hostilityFlag) {
		return IsInAffectedZone(c => Faction.IsWarBetween(c.GetFaction(), mReg.ce.GetActionChar().GetFaction()));
	}

	public bool IsPositionAttackable(Char chr, Coord pos) {
		return mReg.ce.CanAttack(chr, mReg.charList.Get(pos));
	}
	public bool IsRangeTileMov(Coord pos) {
		return mReg.rangeTilesMov.Contains(pos);
	}
	public bool IsRangeTileSPMAttack(Coord pos) {
		return mReg.rangeTilesSPMAttack.Contains(pos);
	}
	public void RemoveAffectedAreaTiles() {
		mReg.affectedAreaTiles.Clear();
	}
	public void RemoveRangeTilesMov() {
		mReg.rangeTilesMov.Clear();
	}
	public void RemoveRangeTilesSPMAttack() {
		mReg.rangeTilesSPMAttack.Clear();
	}
	public void RemoveSelectionTile() {
		selectionTile = null;
	}

	/// <summary>
	/// The tile aimed at; a cross-shaped or same-faction area adds its four neighbours.
	/// </summary>
	public void SetAffectedAreaTiles(int targetType, Coord pos, int aoeType) {
		mReg.affectedAreaTiles.Clear();
		mReg.affectedAreaTiles.Add(pos.GetX(), pos.GetY());
		if (aoeType != (int)SPM.AOETYPE.single) {
			foreach (Coord n in Neighbours(pos)) {
				mReg.affectedAreaTiles.Add(n.GetX(), n.GetY());
			}
		}
	}

	private void SetRangeTiles(Coord pos, int minDistance, int maxDistance, int rangeType) {
		mReg.rangeTilesSPMAttack.Clear();
		for (int x = 1; x <= mReg.tileGrid.GetColsCount(); x++) {
			for (int y = 1; y <= mReg.tileGrid.GetRowsCount(); y++) {
				Coord c = new Coord(x, y);
				int d = pos.GetDistance(c);
				if (rangeType >= 0 ? ActRng.IsInRange(pos, c, rangeType) : (d >= minDistance && d <= maxDistance && !IsRangeTileMov(c))) {
					mReg.rangeTilesSPMAttack.Add(x, y);
				}
			}
		}
	}
	public void SetAttackRangeTiles(Coord pos, int rangeType) {
		SetRangeTiles(pos, 0, 0, rangeType);
	}

	/// <summary>
	/// Every tile a unit could strike after moving, outside its movement range.
	/// </summary>
	public void SetAttackRangeTilesGreyedOut(Coord pos, int movRange, int range) {
		SetRangeTiles(pos, 1, movRange + range, -1);
	}
	public void SetMovementRangeTiles(Char chr, bool greyedOut) {
		flagGreyedOut = greyedOut;
		mReg.rangeTilesMov.Clear();
		foreach (Coord c in GetMovementRange(chr)) {
			mReg.rangeTilesMov.Add(c.GetX(), c.GetY());
		}
	}
	public void SetSelectionTile(Char chr) {
		selectionTile = chr.GetXY();
	}
	public void SetSupportRangeTiles(Coord pos, int rangeType) {
		SetAttackRangeTiles(pos, rangeType);
	}
}
