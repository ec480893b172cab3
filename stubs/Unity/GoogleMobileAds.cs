// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): no ad is fetched; loads succeed at once
// and what would be shown is logged.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public class InterstitialAd
    {
        readonly string adUnitId;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public event EventHandler<EventArgs> AdLoaded;

        public void LoadAd(AdRequest request) => AdLoaded?.Invoke(this, EventArgs.Empty);
        public void Show() => Debug.Log("Ads: interstitial " + adUnitId + " shown");
    }

    public class BannerView
    {
        readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        // A loaded banner shows itself.
        public void LoadAd(AdRequest request) => Show();
        public void Show() => Debug.Log("Ads: banner " + adUnitId + " shown");
        public void Hide() => Debug.Log("Ads: banner " + adUnitId + " hidden");
    }
}
