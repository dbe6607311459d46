// Stand-in for the Acme advertising service's banners (Acme.Advertising.BannerController and its positions and places).
using Acme.Advertising.Interfaces;

namespace Acme.Advertising
{
    public enum BannerPosition
    {
        Bottom,
        BottomCenter
    }

    public enum BannerPlace
    {
        Splash,
        Map,
        CommonWindow,
        SettingsScreen,
        ExitScreen
    }

    public class BannerController
    {
        private readonly IBannerProvider _provider;
        private readonly INoAdsStatus _noAds;

        public BannerController(IBannerProvider provider, INoAdsStatus noAds)
        {
            _provider = provider;
            _noAds = noAds;
        }

        public void Show(BannerPosition position, BannerPlace place)
        {
            if (_noAds.HasNoAds) return;
            _provider.Show(position, place);
        }

        public void Hide() => _provider.Hide();
    }
}
