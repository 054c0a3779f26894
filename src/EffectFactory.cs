using UnityEngine;

/// <summary>
/// The effect shown when a unit strikes: its weapon's sound id (arrow, magic missile or slash).
/// </summary>
public static class EffectFactory {
	public static int GetWpnRelatedEffectId(Char chr) {
		if (chr.GetRangeType() == (int)SPM.RANGETYPE.far) {
			return GameConfiguration.SOUND_ARROW;
		}
		return chr.GetAtkType() == (int)Battle.ATKTYPE.PHYSICAL ? GameConfiguration.SOUND_SLASH : GameConfiguration.SOUND_MAGIC_MISSILE;
	}
}
