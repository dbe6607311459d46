using UnityEngine;

namespace Survival.Components.Tags
{
	/// <summary>Marks the player's hand: the hook's line starts there and the hook is thrown from it.</summary>
	public class HandTag : MonoBehaviour
	{
	}
}
