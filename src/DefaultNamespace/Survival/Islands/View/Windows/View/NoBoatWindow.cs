/*
 * Popup view for the no-boat message; it shows its description in upper case and can be reparented
 * under either the HUD interface or the HUD controller found in the scene.
 */
using System;
using DefaultNamespace.Survival.Islands;
using DefaultNamespace.Survival.Islands.Windows.View;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Logger = UnityEngine.Logger;

namespace DefaultNamespace.Survival.Islands.View.Windows.View
{
	public class NoBoatWindow : UIPopupWindow1Button
	{
		[SerializeField]
		private Text _description;

		

		public void SetTextDescription(string text)
		{
			_description.text = text.ToUpper();
		}

		public void SetNormalTransform()
		{
			transform.parent = FindObjectOfType<Acme.Gui.UIHudInterface>().transform;
		}

		public void SetPopupTransofrm()
		{
			transform.parent = FindObjectOfType<Acme.Gui.UIHudController>().transform;
		}
	}
}
