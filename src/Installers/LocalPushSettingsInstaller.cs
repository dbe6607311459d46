/*
 * A Zenject ScriptableObject installer that binds the LocalPushManager.Settings values edited on
 * the asset, so the container can inject them where they are needed.
 */
using LocalPushNotification;
using UnityEngine;
using Zenject;

namespace Installers
{
    [CreateAssetMenu(fileName = "LocalPushSettings", menuName = "LocalPush/Settings")]
    public class LocalPushSettingsInstaller : ScriptableObjectInstaller<LocalPushSettingsInstaller>
    {
        [SerializeField]
        LocalPushManager.Settings _settings;
        public override void InstallBindings()
        {
            Container.BindInstance<LocalPushManager.Settings>(_settings);
        }
    }
}
