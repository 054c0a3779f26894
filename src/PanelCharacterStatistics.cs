using UnityEngine;

public class PanelCharacterStatistics : MonoBehaviour {
	public void ResetPortraits() {
		throw new System.NotImplementedException();
	}
}
