namespace PelvoVik
{
	/// <summary>
	/// One product of a store listing, as WindowsIAP.OnProductListingCompleted hands them out.
	/// </summary>
	public class WindowsStoreItem
	{
	}
}
