using UnityEngine.UI;

namespace Survival.Widgets
{
	/// <summary>The action button's power ring: its fill shows how far a held activity has got (0 to 1).</summary>
	public class UIPowerBar : Image
	{
		public void Set(float amount)
		{
			fillAmount = amount;
		}
	}
}
