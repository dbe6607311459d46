/*
 * Saves the list of started map events through Unity serialization. EventData is not serializable
 * itself, so before serializing each entry is copied into an EventJson record. After
 * deserializing, the records are turned back into EventData. Each hook clears its target first, so
 * repeated calls never duplicate entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival.MapEvents
{
	[System.Serializable]
	public class EventsStarted : ISerializationCallbackReceiver
	{
		public EventsStarted()
		{
			List = new List<EventData>();
			_jsons = new List<EventJson>();
		}

		[System.NonSerialized]
		public List<EventData> List;

		[SerializeField]
		List<EventJson> _jsons;

		public void OnBeforeSerialize()
		{
			_jsons.Clear();
			foreach (var item in List)
			{
				_jsons.Add(new EventJson { U = item.Uid, T = item.EndTime, S = item.IsStart, R = item.Rewards, D = item.DublonPrice, Q = item.Required});
			}
		}

		public void OnAfterDeserialize()
		{
			List.Clear();
			foreach (var item in _jsons)
			{
			List.Add(new EventData(item.U) { EndTime = item.T, IsStart = item.S, Rewards = item.R, DublonPrice = item.D, Required = item.Q });
			}
		}
	}
	public class EventData
	{
		public string Uid;
		public bool IsStart;
		public long EndTime;
		public int[] Required;
		public string[] Rewards;
		public int DublonPrice;

		/// <summary>
		/// New events start with three empty reward slots and two requirement values, which
		/// GenerateEvent fills in.
		/// </summary>
		public EventData(string uid)
		{
			Uid = uid;
			Rewards = new string[3];
			Required = new int[2];
		}
	}
}
