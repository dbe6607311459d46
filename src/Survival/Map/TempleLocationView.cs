/*
 * Map location view with the fixed uid Temple; it passes button subscriptions to its world button.
 */
using System;
using Survival.Map;

namespace Survival.Map
{
	public class TempleLocationView : LocationView, ILocationView
	{
		public override string Uid { get { return "Temple"; } }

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
