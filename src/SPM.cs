using UnityEngine;

public class SPM {
	public void Execute(Char chr, Coord target) {
		throw new System.NotImplementedException();
	}
	public int GetAoEType(Char chr) {
		throw new System.NotImplementedException();
	}
	public string GetCursorText(Char chr) {
		throw new System.NotImplementedException();
	}
	public int GetId() {
		throw new System.NotImplementedException();
	}
	public string GetName(Char chr) {
		throw new System.NotImplementedException();
	}
	public int GetRangeType(Char chr) {
		throw new System.NotImplementedException();
	}
	public int GetSkillLevel(Char chr) {
		throw new System.NotImplementedException();
	}
	public int GetTargetType() {
		throw new System.NotImplementedException();
	}

	public enum AOETYPE {
		single,
		sameFaction,
		cross,
	}

	public enum ID {
		KNOCKOUT_STRIKE,
		SWIPHT_STRIKE,
		INTERVENTION,
		FAN_OF_FLAMES,
		WARP,
		DOMINATE,
		PURGE,
		SANCTIFY,
		RESCUE,
		SEND_HOME,
		CONVERT,
		ITEM_LIFT,
		PICK_POCKET,
		CONCEAL,
		BACKSTAB,
		CALL_UNIT,
		EMPLOY,
		REPLACE,
	}

	public enum RANGETYPE {
		self,
		adjacent,
		near,
		far,
		line,
	}

	public enum TARGETTYPE {
		hostile,
		friendly,
		area,
	}
}
