/*
 * Declares the three statistics signals and binds StatisticsManager as an eagerly created
 * singleton under its interfaces and type. ObserverManager is bound as a lazy singleton.
 */
using Observer;
using Statistics;
using Statistics.Signals;
using Zenject;

namespace Installers
{
	public class StatisticInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.DeclareSignal<StatisticsInc>();
			Container.DeclareSignal<StatisticsAdd>();
			Container.DeclareSignal<StatisticEvent>();
			Container
				.BindInterfacesAndSelfTo<StatisticsManager>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInterfacesAndSelfTo<ObserverManager>()
				.AsSingle();
		}
	}
}
