using AppStoreStandIn;

/// <summary>
/// In-app purchases: whether the full version was bought, as the app store reports it.
/// </summary>
public class IAPUnibill {
	public const string PRODUCT_FULL_VERSION = "full_version";

	private static IAPUnibill instance;
	private SystemRegistry mReg;

	private IAPUnibill(SystemRegistry reg) {
		mReg = reg;
	}

	public static IAPUnibill GetInstance(SystemRegistry reg) {
		if (instance == null) {
			instance = new IAPUnibill(reg);
		}
		instance.mReg = reg;
		return instance;
	}

	public bool IsFullVersion() {
		return AppStore.IsPurchased(PRODUCT_FULL_VERSION);
	}
}
