using UnityEngine;

public class MiniItem {
	public byte classAbility;
	public byte lvl;
	public byte type;
}
