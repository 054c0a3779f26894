using UnityEngine;

/// <summary>
/// Shows timed messages over the game; GameController and the ally camp wait while one is pending.
/// The game's messages go through the message box and the HUD, so none is ever pending here.
/// </summary>
public class MessageDisplayer : MonoBehaviour {
	private SystemRegistry mReg;

	public void Init(SystemRegistry reg) {
		mReg = reg;
	}

	public bool IsMessagePending() {
		return false;
	}
}
