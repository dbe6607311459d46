/*
 * Serializable save record holding a single count of shark bites.
 */
using System;

namespace Save.Models
{
	[Serializable]
	public class SharkJson
	{
		public int BitesCount;
	}
}
