using UnityEngine;

public class ManagerActionTiles {
	private SystemRegistry mReg;

	public ManagerActionTiles(SystemRegistry reg) {
		mReg = reg;
	}

	public CoordList GetCoordsMovRange() {
		throw new System.NotImplementedException();
	}
	public bool IsAllyInAffectedZone() {
		throw new System.NotImplementedException();
	}
	public bool IsBuddyInAffectedZone() {
		throw new System.NotImplementedException();
	}
	public bool IsCharInAffectedZone() {
		throw new System.NotImplementedException();
	}
	public bool IsOpponentInAffectedZone(int hostilityFlag) {
		throw new System.NotImplementedException();
	}
	public bool IsPositionAttackable(Char chr, Coord pos) {
		throw new System.NotImplementedException();
	}
	public bool IsRangeTileMov(Coord pos) {
		throw new System.NotImplementedException();
	}
	public bool IsRangeTileSPMAttack(Coord pos) {
		throw new System.NotImplementedException();
	}
	public void RemoveAffectedAreaTiles() {
		throw new System.NotImplementedException();
	}
	public void RemoveRangeTilesMov() {
		throw new System.NotImplementedException();
	}
	public void RemoveRangeTilesSPMAttack() {
		throw new System.NotImplementedException();
	}
	public void RemoveSelectionTile() {
		throw new System.NotImplementedException();
	}
	public void SetAffectedAreaTiles(int targetType, Coord pos, int aoeType) {
		throw new System.NotImplementedException();
	}
	public void SetAttackRangeTiles(Coord pos, int rangeType) {
		throw new System.NotImplementedException();
	}
	public void SetAttackRangeTilesGreyedOut(Coord pos, int movRange, int range) {
		throw new System.NotImplementedException();
	}
	public void SetMovementRangeTiles(Char chr, bool greyedOut) {
		throw new System.NotImplementedException();
	}
	public void SetSelectionTile(Char chr) {
		throw new System.NotImplementedException();
	}
	public void SetSupportRangeTiles(Coord pos, int rangeType) {
		throw new System.NotImplementedException();
	}
}
