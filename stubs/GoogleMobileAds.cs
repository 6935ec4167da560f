// Stand-in for the Google Mobile Ads API: a banner that records that it was loaded and destroyed.
// No network and no ads.
namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest { }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public bool loaded { get; private set; }
        public bool destroyed { get; private set; }
        public void LoadAd(AdRequest request) => loaded = true;
        public void Destroy() => destroyed = true;
    }
}
