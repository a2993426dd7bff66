/// <summary>
/// Hands ad requests on to the platform's ad plugin, PelvoVik.WindowsAdMob. Its callers decide
/// whether ads are shown.
/// </summary>
public static class AdAdapter {

	public static void ShowInterstitial() {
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
}
