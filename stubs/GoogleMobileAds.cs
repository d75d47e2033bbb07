// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): there is no ad network here, so an ad
// prints a line when it is shown or destroyed, and LoadAd makes an interstitial loaded.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public enum AdSize { Banner }

    public enum AdPosition { Top }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }

        public void Show() { Console.WriteLine("[ad] banner shown"); }
        public void Destroy() { Console.WriteLine("[ad] banner destroyed"); }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }
        public void Show() { Console.WriteLine("[ad] interstitial shown"); }
        public void Destroy() { Console.WriteLine("[ad] interstitial destroyed"); }
    }
}
