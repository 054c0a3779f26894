// Stand-in for the app store that the in-app purchase code asks. It answers "not bought" for
// every product; there is no purchase path. Only a test's own call may record a purchase.
using System.Collections.Generic;

namespace AppStoreStandIn {
	public static class AppStore {
		private static HashSet<string> purchasedForTest = new HashSet<string>();

		public static bool IsPurchased(string productId) {
			return purchasedForTest.Contains(productId);
		}

		/// <summary>
		/// For tests only: pretend the product was bought.
		/// </summary>
		public static void SetPurchasedForTest(string productId) {
			purchasedForTest.Add(productId);
		}
	}
}
