/*
 * Serializable data for a storage: its uid and its levels, each with a size and cost.
 */
using System;

namespace Survival.Drag
{
	[Serializable]
	public class StorageModel
	{
		private string _uid;
		
		[Serializable]
		public class Level
		{ 
			public int Size;
			public int Cost;
			
		}
		
		private Level[] _levels;

		public Level[] Levels => _levels;

		public string Uid => _uid;
		
	}
}
