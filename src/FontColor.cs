/// <summary>
/// Text colours with a meaning: good for the player, bad for the player, neutral.
/// </summary>
public static class FontColor {
	public const int COLOR_POSITIVE = GameConfiguration.COLOR_GREEN;
	public const int COLOR_NEGATIVE = GameConfiguration.COLOR_RED;
	public const int COLOR_UTILITY = GameConfiguration.COLOR_TEXT;
}
