using UnityEngine;

public static class SPMFactory {
	public static SPM Create(SystemRegistry reg, int spmId) {
		throw new System.NotImplementedException();
	}
}
