using GoogleMobileAds.Api;

/// <summary>
/// The lobby's banner ad.
/// </summary>
public class Admob
{
    public BannerView bannerView;

    public void RequestBanner()
    {
        // Google's sample banner unit, which only serves test ads.
        string adUnitId = "ca-app-pub-3940256099942544/6300978111";
        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        bannerView.LoadAd(new AdRequest());
    }
}
