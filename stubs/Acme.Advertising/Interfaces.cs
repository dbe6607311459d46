// Stand-in for the Acme advertising service's interfaces (Acme.Advertising.Interfaces): the no-ads status and the ad network providers.
using Acme.Advertising.Enums;

namespace Acme.Advertising.Interfaces
{
    public interface INoAdsStatus
    {
        bool HasNoAds { get; }
    }

    public interface IAdvertiseProvider
    {
        bool Serves(Advertise type);
        /// <summary>Rewarded ads are shown even to players who bought no-ads.</summary>
        bool Rewarded { get; }
        bool IsLoaded { get; }
        void Show(Advertise type);
    }

    public interface IBannerProvider
    {
        void Show(BannerPosition position, BannerPlace place);
        void Hide();
    }
}
