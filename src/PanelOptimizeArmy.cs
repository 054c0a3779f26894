using UnityEngine;

public class PanelOptimizeArmy : MonoBehaviour {
	public void Show(SystemRegistry reg, GUICallbackDelegate cb) {
		throw new System.NotImplementedException();
	}
}
