using UnityEngine;
using UnityEngine.UI;

namespace Survival.Widgets
{
	/// <summary>Scrolls a list so that one of its elements (counted from 1) comes into view.</summary>
	public class ScrollToObject : MonoBehaviour
	{
		[SerializeField] private ScrollRect _scroll;

		public void MoveToObject(int number)
		{
			var count = _scroll.content.childCount;
			if (count < 2) return;
			_scroll.verticalNormalizedPosition = 1f - Mathf.Clamp01((number - 1) / (float)(count - 1));
		}
	}
}
