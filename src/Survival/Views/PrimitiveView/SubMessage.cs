/*
 * Shows one sub-line: Set loads the icon by sprite name through UISupport and writes the label
 * text.
 */
using Other.UISupport;
using UnityEngine;

namespace Survival.Views.PrimitiveView
{
	public partial class SubMessage : MonoBehaviour
	{
		[SerializeField] private UnityEngine.UI.Image _icon;
		[SerializeField] private UnityEngine.UI.Text _lable;

		public void Set(string spriteName, string text)
		{
			UISupport.SetSprite(_icon, spriteName);
			_lable.text = text;
		}
	}
}
