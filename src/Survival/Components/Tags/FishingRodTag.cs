using UnityEngine;

namespace Survival.Components.Tags
{
	/// <summary>Marks the tip of the fishing rod: the line starts there and the bobber is cast from it.</summary>
	public class FishingRodTag : MonoBehaviour
	{
	}
}
