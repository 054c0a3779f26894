/// <summary>
/// Battle flags: attack types, the friendly-fire option's values and hostility.
/// </summary>
public class Battle {
	public enum ATKTYPE {
		PHYSICAL,
		MAGIC,
		HOLY,
	}

	/// <summary>
	/// GameOptions.flagFriendlyFire: Off, Offense (AoE hits own units), All skills (support skills
	/// work on opponents too).
	/// </summary>
	public enum FRIENDLYFIREFLAG_flag {
		NONE,
		OFFENSE,
		GOOD,
	}

	public enum HOSTILITYFLAG_type {
		friendly,
		hostile,
	}
}
