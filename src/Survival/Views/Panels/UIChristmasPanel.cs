/*
 * Station panel with two views: the craft view shown by OpenCraftWindow and the gift-taking view
 * shown by OpenTakeGiftsWindow. The free gift cell and the video gift cell are bound to storage
 * slots 0 and 1. Video buttons report their index to onOpenCell, and IsVideoButtonEnable lets
 * callers check whether a button is still shown.
 */
using System;
using Acme.Helpers;
using Containers.Models;
using Observer;
using Observer.Interfaces;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.Panels
{
	public partial class UIChristmasPanel : UIStationAbstractPanel
	{
		[SerializeField] private Text _dublonsCount;
		[SerializeField] private UISimpleButton _takeGiftsAndClose;
		[SerializeField] private UIBlinkButton[] _videoButtons;
		[SerializeField] private UIDragItemCell _freeGift;
		[SerializeField] private UIDragItemCell _videoGift;
		[SerializeField] private GameObject _makeGiftsPanel;
		[SerializeField] private GameObject _takeGiftsPanel;

		/// <summary>The gift of the index is won: its video button goes.</summary>
		public void Deactivate(int index, bool immediately)
		{
			_videoButtons[index].gameObject.SetActive(false);
		}
		
		[Inject] private readonly DiContainer _container;

		public void Listen(string headerLable, Action onCollect, Action onTakeGiftsAndClose, Action<int> onOpenCell, UIDragItem dragItem, Containers.IStorage storage)
		{
			// Passes null for the base video callback; video clicks here go to onOpenCell instead.
			Listen(headerLable, onCollect, dragItem, null);
			_takeGiftsAndClose.Listen(onTakeGiftsAndClose);

			SetButtonsEnable(onOpenCell);

			// Both gift cells are bound to the same storage, as slots 0 and 1.
			_freeGift.Listen(0, null, null, dragItem, storage);
			_videoGift.Listen(1, null, null, dragItem, storage);
		}

		private void SetButtonsEnable(Action<int> onOpenCell)
		{
			int counter = 0;
			foreach (var buttonVideo in _videoButtons)
			{
				// The copied index keeps each button's callback pointing at its own position.
				int i = counter;
				buttonVideo.GetComponent<CanvasGroup>().alpha = 1;
				buttonVideo.transform.localScale = new Vector3(1, 1, 1);
				buttonVideo.Listen(() => onOpenCell(i));
				
				buttonVideo.Activate();
				counter++;
			}
		}

		public override void ContainerRegister()
		{
			base.ContainerRegister();
			// Runs after the base registration and adds an "Output" container that has no prefab
			// or grid.
			_containers.Add("Output", new Container(null, null));
		}
		
		public override void Unlisten()
		{
			_takeGiftsAndClose.Unlisten();
			
			foreach (var buttonVideo in _videoButtons)
			{
				buttonVideo.Unlisten();
			}
			
			_freeGift.Unlisten();
			_videoGift.Unlisten();
			
			base.Unlisten();
		}

		public override void OpenCraftWindow(Survival.Models.StationRecipe reciept)
		{
			_makeGiftsPanel.SetActive(true);
			_takeGiftsPanel.SetActive(false);
			base.OpenCraftWindow(reciept);
		}

		public void OpenTakeGiftsWindow(Cell[] cells, int amount)
		{
			_makeGiftsPanel.SetActive(false);
			_takeGiftsPanel.SetActive(true);
			
			// Requires at least two cells, mapped in order to the free gift and the video gift;
			// the third argument passed to Set is 0 in both calls.
			_freeGift.Set(cells[0].Thing.Icon, cells[0].Quantity.ToString(), 0);
			_videoGift.Set(cells[1].Thing.Icon, cells[1].Quantity.ToString(), 0);
			
			_dublonsCount.text = amount.ToString();
		}

		public bool IsVideoButtonEnable(int index) => _videoButtons[index].gameObject.activeSelf;
	}
}
