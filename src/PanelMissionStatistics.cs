using UnityEngine;

public class PanelMissionStatistics : MonoBehaviour {
}
