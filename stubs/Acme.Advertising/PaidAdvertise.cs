// Stand-in for the Acme advertising service (Acme.Advertising.PaidAdvertise): shows an ad through its provider and reports the result at once.
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising.Enums;
using Acme.Advertising.Interfaces;
using UnityEngine;

namespace Acme.Advertising
{
    public class PaidAdvertise
    {
        private readonly List<IAdvertiseProvider> _providers;
        private readonly INoAdsStatus _noAds;

        public PaidAdvertise(List<IAdvertiseProvider> providers, INoAdsStatus noAds)
        {
            _providers = providers;
            _noAds = noAds;
        }

        private static bool Connected => Application.internetReachability != NetworkReachability.NotReachable;

        public bool IsLoaded(Advertise type)
        {
            var provider = _providers.FirstOrDefault(p => p.Serves(type));
            return Connected && provider != null && provider.IsLoaded && (provider.Rewarded || !_noAds.HasNoAds);
        }

        /// <summary>The stand-in's ads are loaded unless AdSdk says otherwise: nothing to fetch; the ask is recorded.</summary>
        public void Preload(Advertise type) => Acme.Ad.AdSdk.Preloaded.Add(type);

        /// <summary>Shows the ad and hands the result to onComplete before returning it: NoConnect without internet,
        /// Failed when it is not loaded (or no-ads hides it), else Success.</summary>
        public AdvertiseResult Show(Advertise type, Action<AdvertiseResult> onComplete)
        {
            var result = Connected ? IsLoaded(type) ? AdvertiseResult.Success : AdvertiseResult.Failed : AdvertiseResult.NoConnect;
            if (result == AdvertiseResult.Success) _providers.First(p => p.Serves(type)).Show(type);
            onComplete?.Invoke(result);
            return result;
        }
    }
}
