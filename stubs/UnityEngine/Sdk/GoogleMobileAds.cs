// Stand-in for GoogleMobileAds.Api (Google Mobile Ads plugin): an ad loads at once, and showing it runs its events at once, the rewarded one granting its reward.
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
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    /// <summary>
    /// What a watched rewarded video grants.
    /// </summary>
    public class Reward : EventArgs
    {
        public string Type;

        public double Amount;
    }

    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        private bool loaded;

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<EventArgs> OnAdFailedToLoad;

        public event EventHandler<Reward> OnAdRewarded;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Loads at once and raises OnAdLoaded.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A loaded video is watched to its end at once: OnAdRewarded, then OnAdClosed.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Console.WriteLine("Google Mobile Ads: rewarded video shown");
            if (OnAdRewarded != null)
            {
                Reward reward = new Reward();
                reward.Type = "reward";
                reward.Amount = 1;
                OnAdRewarded(this, reward);
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<EventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Loads at once and raises OnAdLoaded.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            loaded = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A loaded ad is seen and closed at once: OnAdClosed.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Console.WriteLine("Google Mobile Ads: interstitial shown");
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }
}
