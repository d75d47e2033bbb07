/*
 * Wraps Google Mobile Ads: Start initializes the SDK and creates a top banner, while the
 * interstitial exists only after RequestInterstitial builds and loads it. The Show and Destroy
 * methods use the stored fields, so each needs its Request call to have run first.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public class GoogleAds : MonoBehaviour
{
    private BannerView bannerView;
    private InterstitialAd interstitial;

    public void Start()
    {
        MobileAds.Initialize("YOUR_ADMOB_APP_ID");
        RequestBanner();
    }

    public void RequestBanner()
    {
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        // Create a 320x50 banner at the top of the screen.
        this.bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
    }

    public void ShowBanner()
    {
        bannerView.Show();
    }
    public void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        // Initialize an InterstitialAd.
        this.interstitial = new InterstitialAd(adUnitId);
        // Load the interstitial with the request.
        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);
    }

    public void ShowInter()
    {
        // Does nothing unless loading has finished and the saved "ad" count is below 10.
        if (interstitial.IsLoaded() && PlayerPrefs.GetInt("ad",0)<10)
            interstitial.Show();
    }
    public void DestroyBanner()
    {
        bannerView.Destroy();
    }
    public void DestroyInt()
    {
        interstitial.Destroy();
    }
}
