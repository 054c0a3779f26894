using UnityEngine;

public class CommandQueue {
	public CommandQueue(SystemRegistry reg) {
	}
	public bool ProcessCommands(bool isBusy, bool hurryUp) {
		return isBusy;
	}
	public void SetFinishedTurnChar(Char chr, bool flag) {
		throw new System.NotImplementedException();
	}
	public void VisualizeNormalMode(Char chr) {
		throw new System.NotImplementedException();
	}
}
