using UnityEngine;

public class PanelMissionResult : MonoBehaviour {
	public bool flagReplayChosen;
}
