// Stand-in for the Google Mobile Ads Unity plug-in (namespace GoogleMobileAds.Api): no ad network
// and no ad views. An ad answers LoadAd in a later frame of the UnityEngine stand-in, as the
// plug-in raises its events on the main thread: loaded, or failed while AdNetwork.NoFill is on.
// What a device would show is written to standard output.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>The network's answer: only tests set NoFill, so that every load fails.</summary>
    public static class AdNetwork
    {
        public static bool NoFill;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize(320, 50);
        public int Width { get; }
        public int Height { get; }
        AdSize(int width, int height) { Width = width; Height = height; }
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    /// <summary>What a banner and an interstitial share: the events and the loading.</summary>
    public abstract class MobileAd
    {
        public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        protected bool loaded;

        public void LoadAd(AdRequest request) => Player.Later(() =>
        {
            if (AdNetwork.NoFill)
            {
                AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                return;
            }
            loaded = true;
            OnLoaded();
            AdLoaded?.Invoke(this, EventArgs.Empty);
        });

        protected virtual void OnLoaded() { }

        // Releases the ad; it can't be shown any more.
        public void Destroy() => loaded = false;

        // Opened now; the user closes it in the next frame.
        protected void Open()
        {
            AdOpened?.Invoke(this, EventArgs.Empty);
            Player.Later(() =>
            {
                AdClosing?.Invoke(this, EventArgs.Empty);
                AdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class BannerView : MobileAd
    {
        readonly AdSize size;
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.size = size;
            this.position = position;
        }

        protected override void OnLoaded() => Console.WriteLine($"[ads] banner {size.Width}x{size.Height} shown at {position}");

        public void Hide() => Console.WriteLine("[ads] banner hidden");
    }

    public class InterstitialAd : MobileAd
    {
        public InterstitialAd(string adUnitId) { }

        public bool IsLoaded() => loaded;

        // An interstitial is shown once.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("[ads] interstitial shown");
            Open();
        }
    }
}
