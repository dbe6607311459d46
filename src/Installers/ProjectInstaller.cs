using Acme.AbTest;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.DataService;
using Acme.Localization.Controllers;
using Acme.Localization.Signals;
using LoadLevelManager;
using LoadLevelManager.Signals;
using Zenject;

namespace Installers
{
    /// <summary>What every scene uses and no scene binds: the saves, analytics, AB tests, scene loading and
    /// localization. It runs in the ProjectContext, which lives across scenes.</summary>
    public class ProjectInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IDataService>().To<DictionaryDataService>().AsSingle();
            Container.Bind<AnalyticsManager>().AsSingle();
            Container.Bind<AbTestManager>().AsSingle();

            Container.DeclareSignal<UnloadLevel>();
            Container.Bind<LevelManager>().AsSingle();

            Container.DeclareSignal<LocalizationSignal.OnLanguageChanged>();
            Container.BindInterfacesAndSelfTo<LocalizationManager>().AsSingle();
        }
    }
}
