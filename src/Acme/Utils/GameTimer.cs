/*
 * Keeps a saved list of countdown timers. Each timer is stored as a start tick and a length in
 * ticks, and the end signal fires with the timer's id once the clock passes its end. Start adds a
 * timer and returns its id, Update checks the list every frame, and StopTimer removes one. Every
 * change is written through the data service under one key, and Load reads it back, so timers keep
 * counting across sessions. Timers created with pause on are frozen by the pause signal: pausing
 * records a tick, and resuming moves the start forward by the paused span.
 */
using System;
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using UnityEngine;
using Zenject;

namespace Acme.Utils
{
	
	public partial class GameTimer : MonoBehaviour
	{
		private const string SAVE_KEY = "GameTimer.Timers";

		[Inject] private IDataService _dataService;
		[Inject] private Installers.Pause _onPause;
		[Inject] private Installers.EndGameTimer _endGameTimer;

		private GameTimers _timers;
		
		[Serializable]
		private partial class GameTimers
		{
			public List<GameTime> Timers;

			public GameTimers()
			{
				Timers = new List<GameTime>();
			}
		}

		[Serializable]
		private partial class GameTime
		{
			public int Id;
			/// <summary>
			/// Holds a length in ticks, not seconds, because Start converts the requested seconds
			/// before building the timer.
			/// </summary>
			public long Seconds;
			public bool WithPause;
			public long StartTime;
			/// <summary>
			/// Zero means not paused. OnPause sets it to the tick when the pause began and resets
			/// it to zero on resume.
			/// </summary>
			public long PauseTime;

			public GameTime(long seconds, bool withPause)
			{
				Seconds = seconds;
				WithPause = withPause;
				StartTime = GetTicksNow();
			}

			private long GetTicksNow()
			{
				return DateTime.Now.Ticks;
			}
		}
		
		
		
		
		/// <summary>
		/// Loads the stored timers, keeps this object alive across scene loads and subscribes to
		/// pause changes.
		/// </summary>
		private void Start()
		{
			Load();
			DontDestroyOnLoad(this);
			_onPause.Listen(OnPause);
		}

		public int Start(float seconds, bool withPause = true)
		{
			// Other code may call this before Unity's Start has loaded the list, so the list is
			// loaded on demand here.
			if (_timers == null || _timers.Timers == null)
			{
				Load();
			}
			Debug.Log("Create timer with length "+seconds);
			// Converts seconds to ticks, rounded to the nearest tick: 2.5 seconds becomes
			// 25,000,000 ticks.
			var ticks = (long)Mathf.Round(seconds * TimeSpan.TicksPerSecond);
			var newTimer = new GameTime(ticks, withPause);
			// The new id is one more than the largest stored id, or 1 for an empty list: with ids
			// 1 and 4 stored, the new timer gets 5.
			var newId = 1;
			foreach (var timer in _timers.Timers)
				if (timer.Id >= newId)
					newId = timer.Id + 1;
			_timers.Timers.Add(newTimer);
			_timers.Timers[_timers.Timers.Count-1].Id = newId;
			Save();

			return _timers.Timers[_timers.Timers.Count-1].Id;
		}

		public float GetRemainingTime(int id)
		{
			Debug.Log("Find id="+id+" ,timer count= "+_timers.Timers.Count);
			for (int i = 0; i < _timers.Timers.Count; i++)
			{
				Debug.Log("в списке="+_timers.Timers[i].Id);
			}
			var timer = _timers.Timers.Find(x => x.Id == id);
			var index = _timers.Timers.IndexOf(timer);
			Debug.Log("Found = "+index);
			if (index == -1)
				return 0;
			Debug.Log("StartTime="+timer.StartTime+", Seconds="+timer.Seconds+",real="+GetTicksNow());
			// The remaining ticks are divided as longs, so the result is whole seconds truncated
			// toward zero. An unknown id gives 0.
			return (timer.StartTime + timer.Seconds - GetTicksNow())/TimeSpan.TicksPerSecond;
		}

		private void Update()
		{
			if (_timers.Timers.Count == 0)
				return;

			for (var i = 0; i >= 0 && i < _timers.Timers.Count; i++)
			{
				// Timers with pause on are skipped while a pause is recorded. Timers with pause
				// off are checked every frame.
				if ((_timers.Timers[i].WithPause && _timers.Timers[i].PauseTime == 0)|| (!_timers.Timers[i].WithPause))
				{	
					if (_timers.Timers[i].StartTime + _timers.Timers[i].Seconds  < GetTicksNow())
					{
						// The end signal fires before the timer is removed. The index then steps
						// back so the element that moved into slot i is not skipped.
						_endGameTimer.Fire(_timers.Timers[i].Id);
						_timers.Timers.RemoveAt(i);
						i--;
						Save();
					}
				}

			}
		}

		public void StopTimer(int timerId)
		{
			if (_timers.Timers.Count == 0)
				return;
			var index = _timers.Timers.FindIndex(x => x.Id == timerId);
			if (index != -1)
			{
				_timers.Timers.RemoveAt(index);
				Save();
			}
		}

		private long GetTicksNow()
		{
			return DateTime.Now.Ticks;
		}

		private void OnPause(bool isPause)
		{
			Debug.Log("ispause="+isPause);
			if (isPause)
			{	
				foreach (var timer in _timers.Timers)
				{
					if (timer.WithPause)
					{
						// A second pause call overwrites the pause tick, so resuming adds back
						// only the time since the last pause call.
						timer.PauseTime = GetTicksNow();
					}
				}
				Save();
			}
			else
			{
				foreach (var timer in _timers.Timers)
				{
					if (timer.WithPause && timer.PauseTime != 0)
					{
						// Moves the end later by exactly the paused span: a timer paused for 30
						// seconds ends 30 seconds later.
						timer.StartTime += (GetTicksNow() - timer.PauseTime);
						timer.PauseTime = 0;
					}
				}
				Save();
			}
		}

		private void Save()
		{
			Debug.Log("save count="+_timers.Timers.Count);
			_dataService.SetObject(SAVE_KEY, _timers);
		}
		
		private void Load()
		{
			Debug.Log("try load");
			// Starts from an empty list so that _timers is set even when nothing is stored.
			_timers = new GameTimers();
			if(!_dataService.Has(SAVE_KEY))
			{
				Debug.Log("load failed");
				return;
			}
			
			_timers = _dataService.GetObject<GameTimers>(SAVE_KEY);
			if (_timers.Timers == null)
			{
				Debug.Log("load empty");
				_timers = new GameTimers();
			}
				

			Debug.Log("load count="+_timers.Timers.Count);
		}
	}
}
