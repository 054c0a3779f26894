/*
 * Builds an SPM for a skill id, sharing the given registry.
 */
using UnityEngine;

public static class SPMFactory {
	public static SPM Create(SystemRegistry reg, int spmId) {
		return new SPM(reg, spmId);
	}
}
