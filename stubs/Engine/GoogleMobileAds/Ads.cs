// Stand-in for the Google Mobile Ads plugin (an ad service: not rebuilt). Loading succeeds at once,
// showing prints the unit id, and closing an interstitial raises AdClosed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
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

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        readonly string unitId;

        public event EventHandler<EventArgs> AdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            unitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (AdLoaded != null)
                AdLoaded(this, EventArgs.Empty);
        }

        public void Show()
        {
            Debug.Log("[ad] banner " + unitId);
        }

        public void Destroy()
        {
        }
    }

    public class InterstitialAd
    {
        readonly string unitId;
        bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId)
        {
            unitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>Shows the ad, which the player then closes.</summary>
        public void Show()
        {
            Debug.Log("[ad] interstitial " + unitId);
            loaded = false;
            if (AdClosed != null)
                AdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
        }
    }
}
