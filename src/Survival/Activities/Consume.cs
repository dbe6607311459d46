/*
 * Eats or uses the selected item. IsActual is true when the game is not paused and the Consumator
 * accepts the selected cell's thing. Act consumes that cell and then fires the container's storage
 * signal.
 */
using Survival.Windows;

namespace Survival.Activities
{
	public partial class Consume : IActivity
	{
		private readonly Containers.Controllers.StackContainer _container;
		private readonly Consumator _consumator;

		private bool _isCheck;

		public Consume(Containers.Controllers.StackContainer container, Consumator consumator)
		{
			_container = container;
			_consumator = consumator;
		}

		public string Icon { get { return "function_icon_07"; } }

		public int Priority
		{
			get { return 0; }
		}

		public bool IsActual(ScreenState state)
		{
			// Only Pause is excluded here, so other non-default screens still allow it. Selected()
			// is called twice, and the second call runs only when the first is non-null.
			_isCheck = state != ScreenState.Pause && _container.Selected() != null && _consumator.Consumable(_container.Selected().Thing);
			return _isCheck;
		}

		public void Act()
		{
			_consumator.Consume(_container.Selected());
			// Fires the storage signal after consuming, so the change is reported.
			_container.Storage.Fire();
		}

		public bool Check()
		{
			return _isCheck;
		}
	}
}
