namespace Survival.Windows
{
	/// <summary>What the action button can do now: the one actual for the screen with the highest priority acts.</summary>
	public interface IActivity
	{
		string Icon { get; }

		/// <summary>
		/// Compared only among activities actual for the current screen; the greatest acts.
		/// </summary>
		int Priority { get; }

		bool IsActual(ScreenState state);

		void Act();

		/// <summary>Whether acting would do something now (the button blinks).</summary>
		bool Check();
	}
}
