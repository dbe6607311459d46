/*
 * The fallback activity: always actual, ranked lowest at -999999, and its Act only writes a log
 * line.
 */
using Survival.Windows;

namespace Survival.Activities
{
	public class Nothing : IActivity
	{
		public Nothing()
		{
		}

		public string Icon { get { return "icon-empty"; } }

		public int Priority
		{
			get { return -999999; }
		}

		public bool IsActual(ScreenState state)
		{
			return true;
		}

		public void Act()
		{
			D.Log("Does nothing");
		}

		public bool Check()
		{
			return false;
		}
	}
}
