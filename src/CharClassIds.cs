/// <summary>
/// Ids of the character classes.
/// </summary>
public static class CharClassIds {
	public const byte CLASS_ID_NONE = 255;
}
