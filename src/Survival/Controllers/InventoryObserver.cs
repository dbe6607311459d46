/*
 * Puts items into the backpack when the AddItem signal arrives. If the stack container accepts the
 * full count, an add-item message is fired with the same thing and count. Otherwise a timed
 * "BackpackNotEnoughSpace" event message is fired. Initialize subscribes the handler, and no
 * unsubscribe is made.
 */
using Acme.Analytics;
using Acme.Gui.Controllers;
using Containers.Controllers;
using Survival.Signals;
using Survival.Views.UIView;
using Survival.Windows;
using Things.Models;
using Zenject;

namespace Survival.Controllers
{
	public partial class InventoryObserver : IInitializable
	{
		private readonly AnalyticsManager _analytics;
		private readonly StackContainer _container;
		private readonly AddItemMessage _addMessage;
		private readonly AddItem _addItem;
		private readonly EventMessage _eventMessage;
		private readonly Transitions _transitions;
		private readonly UINotEnoughSpacePopup _notEnoughSpacePopup;

		public InventoryObserver(AnalyticsManager analytics, StackContainer container,
			AddItemMessage addMessage, AddItem addItem, Transitions transitions,
			UINotEnoughSpacePopup notEnoughSpacePopup, EventMessage eventMessage
			)
		{
			_analytics = analytics;
			_container = container;
			_addMessage = addMessage;
			_addItem = addItem;
			_eventMessage = eventMessage;
			_transitions = transitions;
			_notEnoughSpacePopup = notEnoughSpacePopup;
		}

		public void Initialize()
		{
			_addItem.Listen(OnAddItem);
		}

		private void OnAddItem(string uid, int count)
		{
			// Put reports success as a bool. A fresh ThingType is built from the uid for the put
			// and another for the message.
			if (_container.Put(new ThingType(uid), count))
			{
				_addMessage.Fire(new ThingType(uid), count);
			}
			else
			{
				_eventMessage.Fire("BackpackNotEnoughSpace", EventMessageType.Timer);
			}
		}

		public partial class Transitions
		{
			/// <summary>
			/// Open signal for the not-enough-space popup window, fetched from WindowsController
			/// when this object is built.
			/// </summary>
			public readonly Acme.Gui.Signals.OpenSignal<NotEnoughSpacePopupManager> NotEnoughSpace;

			public Transitions(WindowsController window)
			{
				NotEnoughSpace = window.Window<NotEnoughSpacePopupManager>();
			}
		}
	}
}
