/// <summary>
/// Ids of the character classes; the class table is CharFactory's.
/// </summary>
public static class CharClassIds {
	public const byte CLASS_ID_WARRIOR = 0;
	public const byte CLASS_ID_ARCHER = 1;
	public const byte CLASS_ID_MAGE = 2;
	public const byte CLASS_ID_PRIEST = 3;
	public const byte CLASS_ID_THIEF = 4;
	public const byte CLASS_ID_KNIGHT = 5;
	public const byte CLASS_ID_NONE = 255;
}
