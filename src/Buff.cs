using UnityEngine;

/// <summary>
/// A temporary change for a number of turns: attrib ATTRIB_ATKTYPE gives the weapon the attack type
/// amount, ATTRIB_FACTION puts a unit into faction amount until it returns to factionSrc. name is
/// the first name of the unit it applies to; empty, it applies to every unit of factionSrc.
/// </summary>
public class Buff {
	public const byte ATTRIB_ATKTYPE = 1;
	public const byte ATTRIB_FACTION = 2;

	public Buff(string name, int factionSrc, byte attrib, int amount, int duration) {
		this.name = name;
		this.factionSrc = factionSrc;
		this.attrib = attrib;
		this.amount = amount;
		this.duration = duration;
	}
	public int amount;
	public byte attrib;
	public int duration;
	public int factionSrc;
	public string name;
}
