using UnityEngine;

/// <summary>
/// A temporary change of an attribute for the units of a faction, for a number of turns.
/// </summary>
public class Buff {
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
