using UnityEngine;

public class Battle {

	public enum ATKTYPE {
		HOLY,
	}

	public enum FRIENDLYFIREFLAG_flag {
		GOOD,
		NONE,
	}

	public enum HOSTILITYFLAG_type {
		friendly,
	}
}
