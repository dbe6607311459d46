// Stand-in for the ad network SDK (Acme.Ad.AdSdk): the switches a test sets and the record of the ads shown.
using System.Collections.Generic;
using Acme.Advertising;
using Acme.Advertising.Enums;
using UnityEngine;

namespace Acme.Ad
{
    public class AdSdk : MonoBehaviour
    {
        /// <summary>False: rewarded videos are not loaded (IsLoaded false, Show gives Failed).</summary>
        public static bool VideoLoaded = true;
        /// <summary>False: interstitials are not loaded (IsLoaded false, Show gives Failed).</summary>
        public static bool InterstitialLoaded = true;

        public static readonly List<Advertise> Preloaded = new List<Advertise>();
        public static readonly List<Advertise> ShownVideos = new List<Advertise>();
        public static readonly List<Advertise> ShownInterstitials = new List<Advertise>();
        public static readonly List<(BannerPosition Position, BannerPlace Place)> ShownBanners = new List<(BannerPosition Position, BannerPlace Place)>();
        public static bool BannerVisible { get; internal set; }

        /// <summary>Everything loaded, nothing shown (tests call it when they start).</summary>
        public static void Reset()
        {
            VideoLoaded = true;
            InterstitialLoaded = true;
            Preloaded.Clear();
            ShownVideos.Clear();
            ShownInterstitials.Clear();
            ShownBanners.Clear();
            BannerVisible = false;
        }
    }
}
