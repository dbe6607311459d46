// Stand-in for the ad network's providers (Acme.Ad.AdVideoProvider, AdInterstitialProvider, AdBannerProvider and their Settings): they show through AdSdk.
using System;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Advertising.Interfaces;

namespace Acme.Ad
{
    public class AdVideoProvider : IAdvertiseProvider
    {
        [Serializable]
        public class Settings { }

        public bool Serves(Advertise type) =>
            type == Advertise.Video || type == Advertise.Vast || type == Advertise.vast || type == Advertise.Rewarded || type == Advertise.VideoCell;

        public bool Rewarded => true;

        public bool IsLoaded => AdSdk.VideoLoaded;

        public void Show(Advertise type) => AdSdk.ShownVideos.Add(type);
    }

    public class AdInterstitialProvider : IAdvertiseProvider
    {
        [Serializable]
        public class Settings { }

        public bool Serves(Advertise type) =>
            type == Advertise.Interstitial || type == Advertise.interstitial || type == Advertise.InterstitialVideo || type == Advertise.Fullscreen;

        public bool Rewarded => false;

        public bool IsLoaded => AdSdk.InterstitialLoaded;

        public void Show(Advertise type) => AdSdk.ShownInterstitials.Add(type);
    }

    public class AdBannerProvider : IBannerProvider
    {
        public void Show(BannerPosition position, BannerPlace place)
        {
            AdSdk.ShownBanners.Add((position, place));
            AdSdk.BannerVisible = true;
        }

        public void Hide() => AdSdk.BannerVisible = false;
    }
}
