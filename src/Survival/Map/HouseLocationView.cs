/*
 * Map location view with the fixed uid House; it passes button subscriptions straight to its world
 * button.
 */
using System;
using Acme.Gui.Interfaces;
using Survival.Map;

namespace Survival.Map
{
	public class HouseLocationView : LocationView, ILocationView
	{
		public override string Uid { get { return "House"; } }

		public override void Listen(Action onButton)
		{
			_button.Listen(onButton);
		}

		public override void Unlisten()
		{
			_button.Unlisten();
		}
	}
}
