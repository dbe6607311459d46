namespace Survival.Drawers
{
	/// <summary>The hook's throw: in hand, thrown (the press sets its force), pulled back.</summary>
	public enum HookState
	{
		/// <summary>
		/// Take and HookDefaulState return the hook to None.
		/// </summary>
		None,
		Drop,
		Pull
	}
}
