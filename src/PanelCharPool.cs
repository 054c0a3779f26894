using UnityEngine;

public class PanelCharPool : MonoBehaviour {
	public void Show(SystemRegistry reg, GUICallbackDelegate cb, int mode) {
		throw new System.NotImplementedException();
	}
}
