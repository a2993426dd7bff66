namespace PelvoVik {
	/// <summary>
	/// One product of a store listing, as WindowsIAP.OnProductListingCompleted hands them out.
	/// </summary>
	public class WindowsStoreItem {
		public string ProductId;
		// Formatted for display, currency included
		public string Price;
	}
}
