/*
 * Owns the player's save record: it loads the record from the data service under "Player.Data",
 * hands container state to ContainersFactory, and writes both back on Save.
 */
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using Containers.Controllers;
using Containers.Models;
using Save.Models;
using Things.Models;

namespace Survival.Controllers
{
	public class PlayerManager
	{
		private readonly IDataService       _dataService;
		private readonly ContainersFactory _container;
		private PlayerJson _player;
		
		/// <summary>
		/// A player counts as new when there is no loaded record, or when the record shows death
		/// with a NewGame respawn.
		/// </summary>
		public bool IsNewPlayer => _player == null ||  _player.IsDie && _player.RespawnType == RespawnType.NewGame;

		public PlayerManager(IDataService dataService, ContainersFactory container)
		{
			_dataService               = dataService;
			_container = container;
			
			Initialize();
		}
		
		

		private void Initialize()
		{
			_player = _dataService.GetObject<PlayerJson>("Player.Data");
			
			// When nothing is loaded, GetPlayerJson returns null until Create is called.
			if (_player != null)
			{
				//Load
				_container.Load(_player);
			}
		}

		public void Save()
		{
			//Save
			_container.Save(_player);
			_dataService.SetObject("Player.Data", _player);
		}

		public void RemoveAllContainers()
		{
			_player.Containers = new List<StorageJson>();
			_player.Entries = null;
			_container.RemoveAllContainers();
		}

		public PlayerJson GetPlayerJson()
		{
			return _player;
		}

		public PlayerJson Create()
		{
			_player = new PlayerJson();
			return _player;
		}
	}
}
