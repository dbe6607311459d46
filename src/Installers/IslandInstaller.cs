using DefaultNamespace.Survival.Islands;
using Survival.Ai;
using Zenject;

namespace Installers
{
    /// <summary>The island scenes' own composition ("Otmel", "Container", "CityScene"), installed beside the Game
    /// scene's (the player, the HUD, the inventory, the loot windows): the island's loot containers and enemies placed
    /// from its save, with their markers.</summary>
    public class IslandInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<MarkerInstaller>().AsSingle();
            Container.Bind<EnemySpawingManagerForIsland>().AsSingle();
            Container.BindInterfacesAndSelfTo<SpawingObjectsManagerForIsland>().AsSingle();
        }
    }
}
