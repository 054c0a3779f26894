using UnityEngine;

public class PanelCharacterInv : MonoBehaviour {
	public void ResetPortraits() {
		throw new System.NotImplementedException();
	}
}
