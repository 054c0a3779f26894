/// <summary>
/// The states of the scenario being played.
/// </summary>
public static class Scenario {
	public const int STATE_NEUTRAL = 0;
	public const int STATE_VICTORY = 1;
	public const int STATE_DEFEAT = 2;
	public const int STATE_LOADING = 3;
}
