using UnityEngine;

public class PanelItemManager : MonoBehaviour {
}
