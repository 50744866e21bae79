// Stand-in for the Google Mobile Ads Unity plugin (AdMob, with Vungle mediation extras): an ad
// service that answers at once. Loading an ad makes it ready and raises OnAdLoaded; showing a
// ready ad plays it through (opening, started, rewarded for a reward video, closed) and it is
// not ready again until loaded. A test may make loads fail.
using System;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        internal static bool loadsFail = false;

        public static void Initialize(string appId)
        {
        }

        /// <summary>While set, LoadAd leaves the ad not ready and raises OnAdFailedToLoad.</summary>
        public static void SetLoadsFailForTest(bool fail)
        {
            loadsFail = fail;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class MediationExtras
    {
        public void SetAllPlacements(string[] placements)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddMediationExtras(MediationExtras extras)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    /// <summary>
    /// what both kinds of ad do alike: load at once (unless a test made loads fail), open and close
    /// </summary>
    public abstract class AdBase
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable CS0067 // the player never leaves the app for an ad here
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        protected void Load()
        {
            loaded = !MobileAds.loadsFail;
            if (loaded)
            {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// a ready ad opens and is no longer ready; false when it was not ready
        /// </summary>
        protected bool Open()
        {
            if (!loaded)
            {
                return false;
            }
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            return true;
        }

        protected void Close()
        {
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class RewardBasedVideoAd : AdBase
    {
        static RewardBasedVideoAd instance = null;

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        public void Show()
        {
            if (Open())
            {
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
                Close();
            }
        }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
            if (Open())
            {
                Close();
            }
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
    public class VungleInterstitialMediationExtras : MediationExtras
    {
    }

    public class VungleRewardedVideoMediationExtras : MediationExtras
    {
    }
}
