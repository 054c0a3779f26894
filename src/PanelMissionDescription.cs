using UnityEngine;

public class PanelMissionDescription : MonoBehaviour {
}
