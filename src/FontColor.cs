using UnityEngine;

public static class FontColor {
	public const int COLOR_NEGATIVE = 0;
	public const int COLOR_POSITIVE = 0;
	public const int COLOR_UTILITY = 0;
}
