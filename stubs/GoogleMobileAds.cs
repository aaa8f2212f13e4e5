// A plain stand-in for the Google Mobile Ads plug-in, not the ad service: a loaded ad shows by
// printing, and its viewer watches it to the end and closes it.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// Here an ad counts as loaded at once, while the real plug-in loads it over the network
        /// and reports later.
        /// </summary>
        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        public void Show()
        {
            loaded = false;
            Console.WriteLine("Interstitial ad shown: " + adUnitId);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
            OnAdClosed = null;
        }
    }

    public class RewardBasedVideoAd
    {
        string adUnitId;

        public static RewardBasedVideoAd Instance { get; } = new();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId) => this.adUnitId = adUnitId;

        public bool IsLoaded() => adUnitId != null;

        public void Show()
        {
            Console.WriteLine("Rewarded video shown: " + adUnitId);
            adUnitId = null;
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
