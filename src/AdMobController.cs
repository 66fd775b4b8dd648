/*
 * Loads a bottom smart banner and an interstitial through the Google Mobile Ads API and keeps an
 * interstitial ready for the game's breaks. initBanner starts both requests, and ShowInterstitial
 * displays the interstitial only once the SDK reports it loaded. The request method and the event
 * handlers share the interstitial field: after a failed load or a close, the handler destroys the
 * ad and stores a newly requested one, so initInterstitial's null check keeps it from starting a
 * second request. Closing an interstitial also calls onDismissAdsView on the GameController found
 * on the same GameObject. hideBanner and ShowInterstitial use their fields without null checks, so
 * initBanner must run first.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

/// <summary>
/// The constructor discards its Type argument, so the attribute stores nothing and only marks what
/// it is applied to.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}

public class AdMobController : MonoBehaviour
{
    private BannerView   bannerView  ;
    /// <summary>
    /// Null until initInterstitial runs. After that the handlers replace it instead of leaving it
    /// empty, so it holds the ad that is currently loading, loaded or showing.
    /// </summary>
    private InterstitialAd interstitial;
    private GameObject mGameObject = null;
    /// <summary>
    /// Resolved in Awake. It stays null if the GameObject has no GameController, and in that case
    /// HandleInterstitialClosed looks it up again.
    /// </summary>
    private GameController gController = null;

    private bool isLoadedInterstitial = false;

    void Awake()
    {
        this.isLoadedInterstitial = false;

        mGameObject = this.gameObject;
        if(mGameObject) gController = mGameObject.GetComponent<GameController>();

    }
    
    /// <summary>
    /// Starts the banner request and, unless an interstitial already exists, the first interstitial
    /// request. Both load asynchronously and report through the handlers below.
    /// </summary>
    public void initBanner()
    {
        RequestBanner();
        initInterstitial();
    }

    /// <summary>
    /// Reads the AdSize.SmartBanner constant rather than bannerView, so it works before any banner
    /// is requested and does not reflect a loaded banner.
    /// </summary>
    public Vector2 getBannerSize()
    {
        return new Vector2(AdSize.SmartBanner.Width, AdSize.SmartBanner.Height);
    }



    /// <summary>
    /// Each call creates a new BannerView and stores it in bannerView, which hideBanner then acts
    /// on.
    /// </summary>
    public void RequestBanner()
    {
        AdSize adSize  = AdSize.SmartBanner;
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        // Create a smart banner at the bottom of the screen.
        this.bannerView = new BannerView(adUnitId, adSize, AdPosition.Bottom);
        // The handlers are attached before LoadAd so that no load result is missed.
        this.bannerView.AdLoaded        += HandleAdLoaded;
        this.bannerView.AdFailedToLoad  += HandleAdFailedToLoad;
        this.bannerView.AdOpened        += HandleAdOpened;
        this.bannerView.AdClosing       += HandleAdClosing;
        this.bannerView.AdClosed        += HandleAdClosed;
        this.bannerView.AdLeftApplication += HandleAdLeftApplication;

        AdRequest request = createAdRequest();
        this.bannerView.LoadAd(request);
    }

    /// <summary>
    /// Requires RequestBanner to have run, because bannerView is used without a null check.
    /// </summary>
    public void hideBanner()
    {
        this.bannerView.Hide();
    }

    /// <summary>
    /// Does nothing while an interstitial exists, because the failure and close handlers keep the
    /// field filled with a new request.
    /// </summary>
    public void initInterstitial()
    {
        if (this.interstitial == null) {
            this.interstitial = RequestInterstitial();
        }
    }

    /// <summary>
    /// Builds, wires and starts loading a new interstitial, and returns it while it is still
    /// loading. Callers store it in interstitial, and the failure and close handlers act on that
    /// field rather than on the event sender.
    /// </summary>
    private InterstitialAd RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/1111111111";
        // Create an interstitial.
        InterstitialAd interstitialAd = new InterstitialAd(adUnitId);

        // Register for ad events.
        interstitialAd.AdLoaded        += HandleInterstitialLoaded;
        interstitialAd.AdFailedToLoad  += HandleInterstitialFailedToLoad;
        interstitialAd.AdOpened        += HandleInterstitialOpened;
        interstitialAd.AdClosing       += HandleInterstitialClosing;
        interstitialAd.AdClosed        += HandleInterstitialClosed;
        interstitialAd.AdLeftApplication   += HandleInterstitialLeftApplication;

        AdRequest request = createAdRequest();
        interstitialAd.LoadAd(request);

        return interstitialAd;
    }

    // Returns a default ad request.
    private AdRequest createAdRequest()
    {
        return new AdRequest.Builder().Build();
    }

    /// <summary>
    /// Requires initInterstitial or initBanner to have run first. If the ad has not finished
    /// loading, this only logs; nothing is queued or retried, so that break passes without an ad.
    /// </summary>
    public void ShowInterstitial()
    {
        if (this.interstitial.IsLoaded() ) {
            this.interstitial.Show();
        }
        else {
            print("Interstitial is not ready yet.");
        }
    }


    /// <summary>
    /// Banner events only log, and no banner event changes game or ad state.
    /// </summary>
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received.");
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");
    }

    /// <summary>
    /// Only logs, because readiness is queried later through IsLoaded instead of being recorded
    /// here.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLoaded event received.");

    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: "+args.Message);
        // Each failed load releases the ad object and immediately starts a new request with a new
        // one.
        this.interstitial.Destroy();
        this.interstitial = null;
        this.interstitial = RequestInterstitial();
        

    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialClosing event received");
    }

    /// <summary>
    /// The game is told the ad was dismissed before the ad is released and replaced.
    /// </summary>
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialClosed event received");

        // Retries the lookup in case Awake found no GameController. If there is still none, the
        // call on the next line throws.
        if(this.gController == null) this.gController = mGameObject.GetComponent<GameController>();
        this.gController.onDismissAdsView();

        // An interstitial is shown only once, so it is released and a new one is loaded for the next
        // break.
        this.interstitial.Destroy();
        this.interstitial = null;
        this.interstitial = RequestInterstitial();
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLeftApplication event received");
    }
}
