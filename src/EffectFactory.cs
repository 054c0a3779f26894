using UnityEngine;

public static class EffectFactory {
	public static int GetWpnRelatedEffectId(Char chr) {
		throw new System.NotImplementedException();
	}
}
