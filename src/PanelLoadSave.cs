using UnityEngine;

public class PanelLoadSave : MonoBehaviour {
	public bool isInputActive;
	public const int LOCAL = 0;
	public const int SAVE = 0;
}
