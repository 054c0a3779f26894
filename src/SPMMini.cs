/// <summary>
/// Gives the static skill helpers their registry.
/// </summary>
public static class SPMMini {
	public static SystemRegistry mReg;

	public static void SetReg(SystemRegistry reg) {
		mReg = reg;
	}
}
