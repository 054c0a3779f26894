using UnityEngine;

public class PanelItemAssignment : MonoBehaviour {
}
