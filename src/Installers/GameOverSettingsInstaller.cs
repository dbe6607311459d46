/*
 * A ScriptableObject asset holding the box view prefab, the box manager settings and the three
 * game-over window prefabs. It binds the box prefab and settings as instances. Each window goes
 * through BindWindow, so it is created from its prefab by a UI controller factory.
 */
using System;
using Acme.Gui;
using UnityEngine;
using Survival.GameOver;
using Zenject;

namespace Installers
{
  [CreateAssetMenu(menuName = "Settings/GameOver Settings", fileName="GameOverSettings")]
  public partial class GameOverSettingsInstaller : ScriptableObjectInstaller<GameOverSettingsInstaller>
  {
    [SerializeField]
		BoxView _box;

    [SerializeField]
		BoxesWindowManager.Settings _settings;

    [SerializeField]
		BoxesWindowView _boxes;

		[SerializeField]
		RespawnWindowView _respawn;

    [SerializeField]
    StatisticsWindowView _statistics;

		public override void InstallBindings()
		{
			Container.BindInstance(_box);
			Container.BindInstance(_settings);

			BindWindow(_boxes);
			BindWindow(_statistics);
			BindWindow(_respawn);

			InstallStars();
		}

		/// <summary>
		/// The raw prefab is visible only to the factory; every other injection of T gets the
		/// single instance that the factory builds.
		/// </summary>
		private void BindWindow<T>(T prefab) where T : UnityEngine.Object
		{
      Container.Bind<T>()
        .FromMethod(x => prefab)
        .WhenInjectedInto<UiControllerFactory<T>>();
      Container.Bind<T>().FromFactory<UiControllerFactory<T>>().AsSingle();
		}
	}
}
