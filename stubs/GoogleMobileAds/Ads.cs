// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), as AdmobController uses it: a banner
// that is shown or hidden (logged), and a reward video that loads at once,
// and when shown reports its reward and closes. Events arrive on the frame loop (Engine.Post).
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdSize { SmartBanner }
    public enum AdPosition { Bottom }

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

        public void LoadAd(AdRequest request) { }

        public void Show()
        {
            Debug.Log("Ads stand-in: banner shown");
        }

        public void Hide()
        {
            Debug.Log("Ads stand-in: banner hidden");
        }
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        private bool loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Engine.Post(() => loaded = true);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            loaded = false;
            Debug.Log("Ads stand-in: reward video shown");
            Engine.Post(() => {
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "kibidango", Amount = 1 });
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }
    }
}
