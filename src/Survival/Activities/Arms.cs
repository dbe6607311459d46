using System;
using Survival.Drawers;
using Things.Enums;
using Things.Models;

namespace Survival.Activities
{
	/// <summary>The player's arms as the activities drive them: show the tool in hand, play its use and then act,
	/// put it away. Another tool drawn puts the previous one away first.</summary>
	public class Arms
	{
		private readonly ArmsDrawer _drawer;
		private string _drawn;

		public Arms(ArmsDrawer drawer)
		{
			_drawer = drawer;
		}

		public void Draw(ThingType uid, ThingUse use)
		{
			if (_drawer.IsDrawing && _drawn != uid.Uid)
			{
				_drawer.Disable();
			}

			_drawn = uid.Uid;
			_drawer.Draw(use, uid.Uid);
		}

		public void Use(ThingUse use, Action action)
		{
			_drawer.Use(use, action);
		}

		public void Disable()
		{
			_drawn = null;
			_drawer.Disable();
		}
	}
}
