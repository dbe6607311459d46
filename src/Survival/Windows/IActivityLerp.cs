namespace Survival.Windows
{
	/// <summary>An activity that lasts while the action button is held: pressed (Act, then Press each frame, which
	/// gives the power shown), released, and in use until it is done; NotActual when the screen or the selection
	/// no longer suits it.</summary>
	public interface IActivityLerp : IActivity
	{
		/// <summary>
		/// True from release until the activity is done.
		/// </summary>
		bool IsUse();

		float Press();

		void Release();

		void NotActual();
	}
}
