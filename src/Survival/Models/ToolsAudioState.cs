namespace Survival.Models
{
	/// <summary>When a tool's clips play: In as it is used, Action when it hits or catches, Out as it is put back.</summary>
	public enum ToolsAudioState
	{
		/// <summary>
		/// Members take the values 0, 1 and 2 in this order, so reordering them changes those
		/// values.
		/// </summary>
		In,
		Action,
		Out
	}
}
