using UnityEngine;

namespace Survival.Models
{
	/// <summary>The prefab of the thing with this uid (the pool instantiates floating debris from it).</summary>
	public interface IPrefabProvider
	{
		/// <summary>
		/// Returns the prefab registered for this uid.
		/// </summary>
		GameObject Get(string uid);
	}
}
