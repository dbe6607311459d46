// Stand-in for the Acme advertising service's enums (Acme.Advertising.Enums): the kinds of ad and the results, with every name callers use.
namespace Acme.Advertising.Enums
{
    public enum Advertise
    {
        // rewarded videos
        Video,
        Vast,
        vast,
        Rewarded,
        VideoCell,
        // interstitials
        Interstitial,
        interstitial,
        InterstitialVideo,
        Fullscreen
    }

    public enum AdvertiseResult
    {
        /// <summary>The ad was shown (a rewarded video: watched to the end).</summary>
        Success,
        Ok = Success,
        Complete = Success,
        IsSuccess = Success,
        Finished = Success,
        /// <summary>The ad is not loaded (or no-ads hides it): nothing was shown.</summary>
        Failed,
        /// <summary>No internet connection: nothing was shown.</summary>
        NoConnect,
        NoNetwork = NoConnect,
        /// <summary>Still loading (the stand-in's ads never are).</summary>
        Preload
    }
}
