/*
 * Builds a generated leaderboard of random nicknames with scores around a given score, then writes
 * it to the data service.
 */
using Acme.Cloud.DataService.Interfaces;
using UnityEngine;
using System.Collections.Generic;

namespace Survival.Models
{
	public class Leaderboard
	{
		readonly Nicknames _nicknames;
		readonly IDataService _db;

		public Leaderboard(Nicknames nicknames, IDataService db)
		{
			_nicknames = nicknames;
			_db = db;
		}

		public LeaderboardEntry[] Entries { get; private set; }

		void Save()
		{
			// The count goes under "Entries", and each entry goes under its index as a string key.
			_db.SetInt("Entries", Entries.Length);
			int index = 0;
			foreach(var entry in Entries)
			{
				_db.SetObject(index.ToString(), entry);
				index++;
			}
			_db.Save();
		}

		public void Load(int count, long score)
		{
			Generate(count, score);
		}
		
		void Generate(int count, long score)
		{
			// Scores are drawn from score/1.4 up to score*1.4; for example, 1000 gives 714 to
			// 1399. If the lower bound rounds to 0, the upper bound becomes 100.
			int minScore = (int)(score / 1.4f);
			int maxScore = minScore != 0 ? (int)(score * 1.4f) : 100;
			List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
			for (int i = 0; i < count; i++)
			{
				LeaderboardEntry entry = new LeaderboardEntry
											{
												Nickname = _nicknames.Get(),
												Score = Random.Range( minScore, maxScore )
				                             };
				entries.Add(entry);
			}

			entries.Sort((x, y) => -x.Score.CompareTo(y.Score));
			// After sorting highest first, the top position shrinks as the top score nears 30000;
			// 15000 gives 846 - 423 = 423, and later entries take 424, 425 and so on.
			int topLeader = 846 - 846 * entries[0].Score / 30000;
			for (int i = 0; i < entries.Count; i++)
				entries[i].Position = topLeader++;
			
			Entries = entries.ToArray();
			Save();
		}
	}

	[System.Serializable]
	public class LeaderboardEntry
	{
		public bool User;
		public int Position;
		public string Nickname;
		public int Score;
	}
}
