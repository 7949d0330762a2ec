// Stand-in for GoogleMobileAds.Api (Google Mobile Ads plugin): an ad loads at once, and showing it runs its events at once, the rewarded one granting its reward; an interstitial object serves one ad.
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

    /// <summary>
    /// What both ad kinds share: an ad loads at once, and one loaded ad can be shown once.
    /// </summary>
    public abstract class AdStandIn
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<EventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected void Load()
        {
            loaded = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows the loaded ad (printing what was shown), runs what it grants, then raises OnAdClosed;
        /// without a loaded ad nothing happens. Returns whether it was shown.
        /// </summary>
        protected bool Show(string shown, Action grant)
        {
            if (!loaded)
            {
                return false;
            }
            loaded = false;
            Console.WriteLine("Google Mobile Ads: " + shown + " shown");
            if (grant != null)
            {
                grant();
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
            return true;
        }
    }

    public class RewardBasedVideoAd : AdStandIn
    {
        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public event EventHandler<Reward> OnAdRewarded;

        /// <summary>
        /// Loads at once and raises OnAdLoaded.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        /// <summary>
        /// A loaded video is watched to its end at once: OnAdRewarded, then OnAdClosed.
        /// </summary>
        public void Show()
        {
            Show("rewarded video", () =>
            {
                if (OnAdRewarded != null)
                {
                    Reward reward = new Reward();
                    reward.Type = "reward";
                    reward.Amount = 1;
                    OnAdRewarded(this, reward);
                }
            });
        }
    }

    /// <summary>
    /// One object serves one ad: once shown or destroyed it loads no other.
    /// </summary>
    public class InterstitialAd : AdStandIn
    {
        private bool spent;

        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>
        /// Loads at once and raises OnAdLoaded, unless this object is spent.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            if (!spent)
            {
                Load();
            }
        }

        /// <summary>
        /// A loaded ad is seen and closed at once: OnAdClosed.
        /// </summary>
        public void Show()
        {
            if (Show("interstitial", null))
            {
                spent = true;
            }
        }

        public void Destroy()
        {
            spent = true;
        }
    }
}
