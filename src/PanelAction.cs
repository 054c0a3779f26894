using UnityEngine;

public class PanelAction : MonoBehaviour {
	public void PreselectAction(int skill) {
		throw new System.NotImplementedException();
	}
	public void SetActive(bool flag) {
		throw new System.NotImplementedException();
	}
	public void Show(SystemRegistry reg, Char chr, GUICallbackDelegateActionPanel cb) {
		throw new System.NotImplementedException();
	}
}
