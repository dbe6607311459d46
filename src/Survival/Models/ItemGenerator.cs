/*
 * Picks a random generator weighted by spawn chance. Initialize must run first, because it copies
 * the available generators into the pool that the random Get draws from; Get by uid searches the
 * full list instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survival.Models
{
	[CreateAssetMenu(menuName = "Survival/Item Generator", fileName = "ItemGenerator")]
	public class ItemGenerator : DownloadableScriptableObject
	{
		[SerializeField] private List<PickableRandom> _generators;

		private IList<PickableRandom> _generatorsAvailable;

		public void Initialize()
		{
			_generatorsAvailable = new List<PickableRandom>();
			foreach (var generator in _generators)
			{
				if (generator.IsAvailable)
				{
					_generatorsAvailable.Add(generator);
				}
			}
		}

		public override void Clear()
		{
			_generators.Clear();
		}

		public IPickable Get(string uid)
		{
			return _generators.Single(x => x.Uid == uid);
		}

		public IPickable Get()
		{
			// Roulette pick: with chances 1 and 3 the total is 4, so a roll of 2.5 falls in [1, 4)
			// and returns the second generator; an empty pool returns null.
			var maxChance = 0f;
			foreach (var generator in _generatorsAvailable)
			{
				maxChance += generator.ChanceToSpawn;
			}

			var rand = UnityEngine.Random.Range(0f, maxChance);
			var current = 0f;
			foreach (var generator in _generatorsAvailable)
			{
				if (rand >= current && rand < current + generator.ChanceToSpawn)
				{
					return generator;
				}

				current += generator.ChanceToSpawn;
			}

			return null;
		}
	}
}
