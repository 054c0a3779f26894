// Stand-in for the app store that the in-app purchase code asks. It answers "not bought" for
// every product; there is no purchase path.
namespace AppStoreStandIn {
	public static class AppStore {
		public static bool IsPurchased(string productId) {
			return false;
		}
	}
}
