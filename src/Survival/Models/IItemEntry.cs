namespace Survival.Models
{
	/// <summary>An item a pickable gives and how many.</summary>
	public interface IItemEntry
	{
		string Uid { get; }

		int Count { get; }

		/// <summary>
		/// Marks an entry as outside the common pool.
		/// </summary>
		bool Special { get; }
	}
}
