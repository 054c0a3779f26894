using System.Collections;
using UnityEngine;

/// <summary>
/// The buffs in force on the battlefield; each new turn counts their durations down.
/// </summary>
public class BuffList {
	private SystemRegistry mReg;
	private FlexList buffs = new FlexList();

	public BuffList(SystemRegistry reg) {
		mReg = reg;
	}
	public void AddBuff(Buff b) {
		buffs.Add(b);
	}
	public void Clear() {
		buffs.Clear();
	}
	public IEnumerator GetEnumerator() {
		return buffs.GetEnumerator();
	}
	public int GetSize() {
		return buffs.GetSize();
	}

	/// <summary>
	/// The buff of the attribute in force for the unit, or null.
	/// </summary>
	public Buff Get(Char chr, byte attrib) {
		foreach (Buff b in buffs) {
			if (b.attrib == attrib && (b.name.Length == 0 ? b.factionSrc == chr.GetFaction() : b.name.Equals(chr.GetFirstName()))) {
				return b;
			}
		}
		return null;
	}

	/// <summary>
	/// A new turn: every duration drops by one and buffs at 0 end; a unit taken over returns to its
	/// faction.
	/// </summary>
	public void CountDown() {
		for (int i = buffs.Count - 1; i >= 0; i--) {
			Buff b = (Buff)buffs[i];
			if (--b.duration <= 0) {
				buffs.RemoveAt(i);
				Char chr = mReg.charList.GetCharByName(b.name);
				if (b.attrib == Buff.ATTRIB_FACTION && chr != null) {
					chr.SetFaction(b.factionSrc);
				}
			}
		}
	}
}
