using UnityEngine;

public class PanelMercenaryMarket : MonoBehaviour {
}
