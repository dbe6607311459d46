/*
 * A ScriptableObject asset, created from the Advertise/Settings menu, whose inspector-edited video
 * and interstitial provider settings are bound as instances so the providers can receive them.
 */
using Acme.Ad;
using UnityEngine;
using Zenject;

namespace Installers
{
  [CreateAssetMenu(fileName = "AdvertiseSettings", menuName = "Advertise/Settings")]
  public class AdvertiseSettingsInstaller : ScriptableObjectInstaller<AdvertiseSettingsInstaller>
  {
    [SerializeField]
    AdVideoProvider.Settings _videoSettings;

    [SerializeField]
    AdInterstitialProvider.Settings _interstitialSettings;

    public override void InstallBindings()
    {
      Container.BindInstance(_videoSettings);
      Container.BindInstance(_interstitialSettings);
    }
  }
}
