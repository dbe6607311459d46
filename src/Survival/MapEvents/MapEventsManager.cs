/*
 * Creates, starts and finishes map events keyed by location uid, storing them in the data service
 * under "Map.Events". GetEvent returns a stored event or builds one from its setting, with three
 * rewards chosen by a seeded Random and a price based on their rarity. StartEvent then sets an end
 * time and IsStart, and FinishEvent removes the event. Every change calls Save, which writes the
 * events, the seed counter and the player data together.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using UnityEngine;
using Zenject;
using Survival.Controllers;
using Survival.Map.Model;
using Things.Models;
namespace Survival.MapEvents
{
    public partial class MapEventsManager
    {
	    readonly IDataService _dataService;
	    readonly EventsStarted _events;
	    readonly PlayerManager _playerManager;
	    readonly LocationEventsSetting _eventsSetting;
	    readonly Items _itemsDb;

		public MapEventsManager(IDataService dataService, LocationEventsSetting eventsSetting, Items itemsDB, PlayerManager playerManager)
	    {
		    _dataService = dataService;
		    _eventsSetting = eventsSetting;
		    _itemsDb = itemsDB;
			_playerManager = playerManager;
		    _events = _dataService.GetObject<EventsStarted>("Map.Events") ?? new EventsStarted();
		    _seedValue = _dataService.GetInt("Map.Events.Seed");
	    }

	    int _seedValue;

	    /// <summary>
	    /// Each read advances the counter and returns it, so each reward uses a fresh seed; for
	    /// example, a stored 5 gives seeds 6, 7 and 8 for the three rewards.
	    /// </summary>
	    int _seed { get { return _seedValue = _seedValue + 1; } set { _seedValue = value == int.MaxValue ? 0 : value; } }

	    void Save()
	    {
	        _dataService.SetObject("Map.Events", _events);
	        _dataService.SetInt("Map.Events.Seed", _seedValue);
			_playerManager.Save();
	    }

	    public void Clear()
	    {
	        if (_events != null)
	        {
	            _events.List.Clear();
	        }
	        _dataService.Delete("Map.Events");
	    }

	    public EventData GetEvent(string uid)
	    {
	        if (_events != null)
	        {
	          // SingleOrDefault throws if two events share a uid; events are only added when no
	          // match exists, which keeps uids unique.
	          EventData eventData = _events.List.SingleOrDefault(f => f.Uid == uid);
	            if (eventData != null)
	                return eventData;
	        }
	        return GenerateEvent(uid);
	    }

	    public bool IsEventStarted()
	    {
	        return _events.List.Any(f => f.IsStart);
	    }

	    EventData GenerateEvent(string uid)
	    {
	        EventSetting setting = _eventsSetting.Get(uid);
	        // A uid with no setting yields null, and nothing is stored.
	        if (setting == null) return null;

	        EventData data = new EventData(uid);

	        var filter = new List<string>();
	        for (int i = 0; i < data.Rewards.Length; i++)
	        {
	            data.Rewards[i] = GetRandomItem(setting.Reward, filter);
	            filter.Add(data.Rewards[i]);
	        }

	        int rare = 0;
	        foreach (var item in data.Rewards)
	        {
		        Item itemData = _itemsDb.Get( item );
		        rare += itemData.Rare;
	        }
			// The price is twice the summed Rare of the rewards; rarities 1, 2 and 3 give 12.
			data.DublonPrice = rare * 2;
			data.Required[0] = setting.Hunger;
	        data.Required[1] = setting.Thirst;

	        _events.List.Add(data);
	        Save();
	        return data;
	    }

	    string GetRandomItem(List<ThingType> items, List<string> filter)
	    {
	        System.Random rnd = new System.Random( _seed );
	        while (true)
	        {
	            int index = rnd.Next(0, items.Count);
	            // Accept an item that has not been picked yet; once every item is in the filter,
	            // any pick is accepted, so a setting with two items still ends, repeating one of
	            // them.
	            if (!filter.Any(f => f == items[index].Uid) || items.All(i => filter.Contains(i.Uid)))
	            {
	                return items[index].Uid;
	            }
	        }
	    }

	    public void StartEvent(string uid)
	    {
	        var setting = _eventsSetting.Get(uid);
	        if (setting == null) return;

	        // Only events already created through GetEvent can be started.
	        var eventData = _events.List.Find(f => f.Uid == uid);
	        if (eventData == null) return;

	        // Integer Random.Range excludes MaxTime, so the duration runs from MinTime to MaxTime
	        // minus 1 minutes.
	        int time = Random.Range(setting.MinTime, setting.MaxTime);
	        // EndTime is counted in seconds from DateTime's zero point to local now plus the
	        // duration.
	        eventData.EndTime = (long)(System.DateTime.Now.AddMinutes(time) - new System.DateTime()).TotalSeconds;
	        eventData.IsStart = true;

	        Save();
	    }

	    public int GetRandomAmount()
	    {
	        return _eventsSetting.GetRandomItemAmount();
	    }

	    public void FinishEvent(string uid)
	    {
	        _events.List.RemoveAll(f => f.Uid == uid);
	        Save();
	    }
    }
}
