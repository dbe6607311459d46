/*
 * Floating icon-and-amount widget that shows the item being dragged. It draws above its siblings,
 * starts hidden, and hides itself whenever the screen-state observer reports InGame.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Observer;
using Other.UISupport;
using Survival.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ObserverIObserver = Observer.Interfaces.IObserver<Survival.Windows.ScreenState>;

namespace Survival.Widgets
{
	public class UIDragItem : AbstractPanel, IPanel
	{
		[Inject] private ObserverManager _observerManager;
		
		[SerializeField] private Image _icon;
		[SerializeField] private Text _amount;

		private float _size;
		private ObserverIObserver _screenObserver;

		private void Start()
		{
			// Moving to the last sibling makes it render above the other children of the same
			// parent.
			transform.SetAsLastSibling();
			Hide();
			_screenObserver = _observerManager.GetObserver<ScreenState>("ScreenState");
			_screenObserver.Update += ScreenObserverOnUpdate;
		}

		private void ScreenObserverOnUpdate(ScreenState screenState)
		{
			if (screenState == ScreenState.InGame)
				Hide();
		}

		public void SetItem(string sprite, string amount = "")
		{
			// An empty sprite name hides the widget, but the amount text is still assigned below.
			if (sprite == string.Empty)
			{
				Hide();
			}
			else
			{
				Show();
				UISupport.SetSprite(_icon, sprite);
			}

			_amount.text = amount;
		}

		public void Show()
		{
			_icon.enabled = true;
			_amount.enabled = true;
		}

		public void Hide()
		{
			_icon.enabled = false;
			_amount.enabled = false;
		}

		/// <summary>
		/// Fixed identifier returned by this widget.
		/// </summary>
		public string Uid => "DragItem";
		
		public void Listen()
		{

		}
	}
}
