/*
 * Marks the player as swimming. It is actual whenever the last swimming signal was true, on any
 * screen, with priority 990, and its Act only logs.
 */
using Survival.Signals;
using Survival.Windows;

namespace Survival.Activities
{
	public class Swimming : IActivity
	{
		private readonly Signals.Swimming _onSwimming;

		private bool _isSwim;

		public Swimming(Signals.Swimming onSwimming)
		{
			_onSwimming = onSwimming;
			// The flag only follows the signal, so it reads false until the first signal arrives.
			_onSwimming.Listen(OnSwimming);
		}

		void OnSwimming(bool isSwim)
		{
			_isSwim = isSwim;
		}

		public string Icon { get { return "icon-empty"; } }

		public int Priority
		{
			get { return 990; }
		}

		public bool IsActual(ScreenState state)
		{
			return _isSwim;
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
