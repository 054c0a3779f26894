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
		sameFaction,
	}

	public enum ID {
		BACKSTAB,
		CALL_UNIT,
		CONCEAL,
		CONVERT,
		DOMINATE,
		EMPLOY,
		FAN_OF_FLAMES,
		INTERVENTION,
		ITEM_LIFT,
		KNOCKOUT_STRIKE,
		PICK_POCKET,
		PURGE,
		REPLACE,
		RESCUE,
		SANCTIFY,
		SEND_HOME,
		SWIPHT_STRIKE,
		WARP,
	}

	public enum RANGETYPE {
		line,
		self,
	}

	public enum TARGETTYPE {
		area,
		friendly,
		hostile,
	}
}
