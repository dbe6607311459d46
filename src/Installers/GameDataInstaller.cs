/*
 * A ScriptableObject asset holding the item table and the location events setting edited in the
 * inspector, and binding both as instances so other classes can inject them.
 */
using UnityEngine;
using Things.Models;
using Survival.MapEvents;

namespace Installers
{
	[CreateAssetMenu(menuName = "Game Data/GameDataInstaller",
		fileName = "GameDataInstaller")]
	public partial class GameDataInstaller : Zenject.ScriptableObjectInstaller
	{
    [SerializeField] private Items _items;
    [SerializeField] private LocationEventsSetting _eventsSetting;

    public override void InstallBindings()
    {
      // Things
      Container.BindInstance(_items);

      // Events
      Container.BindInstance(_eventsSetting);
    }
  }
}
