using System.Collections.Generic;

namespace Survival.Models
{
	/// <summary>A floating or dropped thing that can be picked up: its entries are the items it gives.</summary>
	public interface IPickable
	{
		string Uid { get; }

		/// <summary>A special pickable (the dublon chest) gives no items but the special item of its Uid.</summary>
		bool Special { get; }

		/// <summary>
		/// The entries can differ between calls when they are drawn at random.
		/// </summary>
		IEnumerable<IItemEntry> GetEntries();
	}
}
