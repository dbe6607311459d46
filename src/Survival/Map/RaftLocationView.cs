/*
 * Map location view with the uid Raft whose button label can be changed at run time.
 */
using System;
using Acme.Gui.Interfaces;
using Acme.Localization.Components;
using Survival.Map;

namespace Survival.Map
{
	public class RaftLocationView : LocationView, ILocationView
	{
		public override string Uid { get { return "Raft"; } }

		private TextLocalization _text;
		
		public override void Listen(Action onButton)
		{
			_button.Listen(onButton);
			// The label component is found here, so SetButtonName works only after Listen.
			_text = _button.GetComponentInChildren<TextLocalization>();
		}

		public override void Unlisten()
		{
			_button.Unlisten();
		}

		public void SetButtonName(string buttonUid)
		{
			// buttonUid is a key in the Interface localization table.
			_text.Set("Interface", buttonUid);
		}
	}
}
