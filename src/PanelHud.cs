using UnityEngine;

public class PanelHud : MonoBehaviour {
	public void EnforceUpdate() {
		throw new System.NotImplementedException();
	}
	public GameObject fontSPMText;
	public void HideReplacables(bool flag) {
		throw new System.NotImplementedException();
	}
	public void Init(SystemRegistry reg) {
		throw new System.NotImplementedException();
	}
	public float previousDistance;
	public void SetActive(bool flag) {
		throw new System.NotImplementedException();
	}
	public void SetButtonMode(int mode) {
		throw new System.NotImplementedException();
	}
	public void SetSPMInfo() {
		throw new System.NotImplementedException();
	}
	public GameObject tabChar;
	public GameObject tabNonChar;
}
