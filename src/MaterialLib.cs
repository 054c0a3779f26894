using UnityEngine;

public static class MaterialLib {
	public const int MATERIAL_ORANGE_UPRIGHT = 0;
}
