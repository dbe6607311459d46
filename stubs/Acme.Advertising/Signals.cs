// Stand-in for the Acme advertising service's signals (Acme.Advertising.Signals), declared by AdvertiseInstaller.
using Zenject;

namespace Acme.Advertising
{
    public static class Signals
    {
        public class OnComplete : Signal<OnComplete> { }

        public class OnNoAdsObtained : Signal<OnNoAdsObtained> { }
    }
}
