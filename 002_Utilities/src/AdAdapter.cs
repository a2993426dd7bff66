using UnityEngine;

/// <summary>
/// Hands ad requests on to the platform's ad plugin, PelvoVik.WindowsAdMob. Ads are only shown
/// while the PurchaseManager says to show them (nothing has been bought).
/// </summary>
public static class AdAdapter {

	public static void ShowInterstitial() {
		if(!ShowAds())
			return;
		PelvoVik.WindowsAdMob.ShowInterstitial();
	}

	/// <summary>
	/// The height in pixels the ad banner takes, or 0 when no ads are shown.
	/// </summary>
	public static int GetAdMobHeight(bool showAds) {
		if(!showAds)
			return 0;
		return PelvoVik.WindowsAdMob.GetAdViewHeight();
	}

	// Without a PurchaseManager nothing says to show ads, so none are shown.
	static bool ShowAds() {
		GameObject purchaseManagerGo = GameObject.Find("/PurchaseManager");
		if(!purchaseManagerGo)
			return false;
		PurchaseManager purchaseManager = purchaseManagerGo.GetComponent<PurchaseManager>();
		return purchaseManager && purchaseManager.ShowAds();
	}
}
