/// <summary>
/// Font materials beyond GameConfiguration's colours.
/// </summary>
public static class MaterialLib {
	public const int MATERIAL_ORANGE_UPRIGHT = GameConfiguration.COLOR_PURPLE_LIGHT + 1;
}
