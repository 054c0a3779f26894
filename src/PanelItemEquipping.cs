using UnityEngine;

public class PanelItemEquipping : MonoBehaviour {
}
