using UnityEngine;

public class PanelCharacterStats : MonoBehaviour {
	public void ResetPortraits() {
		throw new System.NotImplementedException();
	}
}
