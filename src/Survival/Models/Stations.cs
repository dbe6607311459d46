/*
 * Downloadable list of stations: Find returns the station with a uid or null, Inject hands the
 * item database to every recipe of every station, and Clear empties the list.
 */
using System.Linq;
using Things.Models;
using UnityEngine;

namespace Survival.Models
{
	[CreateAssetMenu(menuName = "Stations", fileName = "Stations")]
	public partial class Stations : DownloadableScriptableObject
	{
		public System.Collections.Generic.List<Station> List = new System.Collections.Generic.List<Station>();

		public Station Find(string station)
		{
			return List.SingleOrDefault(x => x.Uid == station);
		}

		public void Inject(Items db)
		{
			foreach (var station in List)
			{
				foreach (var recipe in station.Recipes)
				{
					recipe.Inject(db);
				}
			}
		}

		public override void Clear()
		{
			List.Clear();
		}
	}
}
