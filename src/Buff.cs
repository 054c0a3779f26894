using UnityEngine;

public class Buff {
	public Buff(string name, int factionSrc, byte attrib, int amount, int duration) {
	}
	public int amount;
	public byte attrib;
	public int duration;
	public int factionSrc;
	public string name;
}
