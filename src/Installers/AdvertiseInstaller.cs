/*
 * Registers the advertising services with the Zenject container. It sets up the signals and their
 * manager, a mock no-ads status, the crash handler, an ad SDK component and the interstitial,
 * video and banner providers. The banner controller and the paid-advertise service are then bound
 * as singletons on top of these.
 */
using Acme.Advertising;
using Acme.Advertising.Interfaces;
using Acme.Ad;
using Acme.Utils;
using UnityEngine;
using Zenject;

namespace Installers
{
  public class AdvertiseInstaller : MonoInstaller
  {
		public override void InstallBindings()
		{
			InstallSignals();
			Container.Bind<INoAdsStatus>().To<MockNoAdsStatus>().AsSingle();
			InstallProviders();

			Container.BindInterfacesAndSelfTo<BannerController>().AsSingle();
			Container.BindInterfacesAndSelfTo<PaidAdvertise>().AsSingle();
		}

		private void InstallProviders()
		{
			// NonLazy builds the crash handler as soon as the container starts, even if nothing
			// injects it.
			Container.BindInterfacesAndSelfTo<CrashHandler>().AsSingle().NonLazy();

			// Creates the SDK on a new GameObject parented beside this installer rather than under
			// it.
			Container.Bind<AdSdk>()
				.FromNewComponentOnNewGameObject()
				.UnderTransform(transform.parent)
				.AsSingle();

			// real providers
			Container.Bind<IAdvertiseProvider>().To<AdInterstitialProvider>().AsSingle();
			// IAdvertiseProvider now has two bindings, so consumers must inject a list of them; a
			// single-value injection would match both.
			Container.Bind<IAdvertiseProvider>().To<AdVideoProvider>().AsSingle();
			Container.Bind<IBannerProvider>().To<AdBannerProvider>().AsSingle();
		}

		void InstallSignals()
		{
			Container.Bind<SignalManager>().AsSingle();

			Container.DeclareSignal<Signals.OnComplete>();
			Container.DeclareSignal<Signals.OnNoAdsObtained>();
		}
  }
}
