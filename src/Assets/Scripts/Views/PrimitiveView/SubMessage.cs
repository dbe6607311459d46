using Other.UISupport;
using UnityEngine;

namespace Survival.Views.PrimitiveView
{
	public partial class SubMessage : MonoBehaviour
	{
		public void Set(string spriteName, string text)
		{
			UISupport.SetSprite(_icon, spriteName);
			_lable.text = text;
		}
	}
}
