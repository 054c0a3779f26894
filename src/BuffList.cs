using System.Collections;
using UnityEngine;

/// <summary>
/// The buffs in force on the battlefield; each new turn counts their durations down.
/// </summary>
public class BuffList {
	private FlexList buffs = new FlexList();

	public BuffList(SystemRegistry reg) {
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
	/// A new turn: every duration drops by one and buffs at 0 end.
	/// </summary>
	public void CountDown() {
		for (int i = buffs.Count - 1; i >= 0; i--) {
			Buff b = (Buff)buffs[i];
			if (--b.duration <= 0) {
				buffs.RemoveAt(i);
			}
		}
	}
}
