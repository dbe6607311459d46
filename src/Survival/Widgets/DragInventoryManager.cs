/*
 * Drives the drag-and-drop inventory panel over the belt and backpack storages. Listen registers
 * both storages and the panel's click and drag callbacks with SelectionManager, pauses the game
 * and subscribes to the low-status and consume signals. Unlisten undoes each of these steps and
 * unpauses, so the two calls must be paired. Selection changes call Refresh, which sets the Use,
 * Split and Remove buttons. A low Hunger or Thirst status makes backpack cells holding food that
 * restores it blink until something is consumed or the status recovers. Each Step shows whether
 * the backpack is full.
 */
using System;
using Containers;
using Containers.Models;
using Survival;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views.Panels;
using Survival.Windows.Panels;
using Things.Enums;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Survival.Widgets
{
	public partial class DragInventoryManager : global::Spreadsheets.Stepables.IStepable, IBackpack, Acme.Gui.Interfaces.IPanel
	{
		private readonly UIInventoryPanel _view;
		private readonly global::Containers.IStorage _belt;
		private readonly global::Containers.IStorage _inventory;
		private readonly SelectionManager _selection;
		private readonly Installers.Pause _onPause;
		private readonly UIDragItem _dragItem;
		private readonly SaveGameManager _save;
		private readonly LowStatusSignal _lowStatus;
		private readonly HudBeltManager _beltManager;
		private readonly Consume _onConsume;
		/// <summary>
		/// Status currently highlighted; an empty string means no blinking is active.
		/// </summary>
		private string _statusUid;

		[Inject]
		public DragInventoryManager(UIInventoryPanel view, [Inject(Id = "belt")] global::Containers.IStorage belt, [Inject(Id = "backpack")] global::Containers.IStorage inventory, SelectionManager selection, Installers.Pause onPause, UIDragItem dragItem, SaveGameManager save, LowStatusSignal lowStatus, HudBeltManager beltManager, Consume onConsume)
		{
			this._view = view;
			this._belt = belt;
			this._inventory = inventory;
			this._selection = selection;
			this._onPause = onPause;
			this._dragItem = dragItem;
			this._save = save;
			this._lowStatus = lowStatus;
			this._beltManager = beltManager;
			this._onConsume = onConsume;
			// Storages are bound to the view once, here, not in Listen.
			this._view.SetBelt(this._belt);
			this._view.SetInventory(this._inventory);
			this._statusUid = string.Empty;
		}

		public string Uid
		{
			get
			{
				return "DragInventory";
			}
		}

		public void Attach(Transform parent)
		{
			this._view.Attach(parent);
		}

		public void ResetBlink()
		{
			if (this._statusUid == string.Empty)
			{
				return;
			}
			// Only backpack cells are cleared; belt cells never blink.
			for (int i = 0; i < this._inventory.Cells.Length; i++)
			{
				this._view.SetBlink(false, i);
			}
			this._statusUid = string.Empty;
		}

		private void Blink(bool cond, string statusUid)
		{
			// A true cond replaces any previous status, and a false one clears all blinking. Cells
			// light up only for Hunger or Thirst, when the food's OnConsume value for that stat is
			// positive; every other cell is switched off.
			if (statusUid == string.Empty)
			{
				return;
			}
			if (!cond)
			{
				this.ResetBlink();
				return;
			}
			this._statusUid = statusUid;
			if (this._statusUid == "Hunger")
			{
				for (int i = 0; i < this._inventory.Cells.Length; i++)
				{
					if (this._inventory.Cells[i].Thing != null && this._inventory.Cells[i].Thing.Kind == ThingClass.Food && this._inventory.Cells[i].Thing.OnConsume.Hunger > 0)
					{
						this._view.SetBlink(true, i);
					}
					else
					{
						this._view.SetBlink(false, i);
					}
				}
			}
			if (this._statusUid == "Thirst")
			{
				for (int j = 0; j < this._inventory.Cells.Length; j++)
				{
					if (this._inventory.Cells[j].Thing != null && this._inventory.Cells[j].Thing.Kind == ThingClass.Food && this._inventory.Cells[j].Thing.OnConsume.Thirst > 0)
					{
						this._view.SetBlink(true, j);
					}
					else
					{
						this._view.SetBlink(false, j);
					}
				}
			}
		}

		public void Detach()
		{
			this._view.Detach();
		}

		public void Listen()
		{
			Debug.Log("[DragInventoryManager] <color=green>Listen</color>");
			this._selection.Listen(this.Refresh);
			this._selection.Register(this._belt, this._inventory);
			this._view.Listen(this.OnInventoryClick, this.OnInventoryDrag, this.OnBeltClick, this.OnBeltDrag, this._selection.OnUse, this._selection.OnSplit, this._selection.OnRemove, this._dragItem);
			this._view.SetDublon(this._save.GetPlayer().Dublon);
			this._selection.Deselect();
			// The game stays paused while the panel listens, and Unlisten fires false.
			this._onPause.Fire(true);
			this._lowStatus.Listen(this.Blink);
			this._onConsume.Listen(this.OnConsume);
		}

		public void Unlisten()
		{
			Debug.Log("[DragInventoryManager] <color=red>Unlisten</color>");
			this._selection.Unlisten(this.Refresh);
			this._selection.Unregister(this._belt, this._inventory);
			this._view.Unlisten();
			this._onPause.Fire(false);
			this._lowStatus.Unlisten(this.Blink);
			this._onConsume.Unlisten(this.OnConsume);
		}

		private void OnConsume(Item item)
		{
			this.ResetBlink();
		}

		private void OnBeltClick(int index, global::Containers.IStorage storage)
		{
			this._selection.OnClick(index, storage);
		}

		private void OnInventoryClick(int index, global::Containers.IStorage storage)
		{
			this._selection.OnClick(index, storage);
		}

		private void OnBeltDrag(int index, global::Containers.IStorage storage)
		{
			// Stops when the selection rejected the drag.
			if (!this._selection.OnDrag(index, storage))
			{
				return;
			}
			Item thing = storage.Cells[index].Thing;
			if (thing == null)
			{
				return;
			}
			// Only Build and SingleBuild items are handed to the belt manager; any other kind
			// sends null.
			this._beltManager.OnBelt((thing.Kind != ThingClass.Build && thing.Kind != ThingClass.SingleBuild) ? null : storage.Cells[index].Thing);
		}

		private void OnInventoryDrag(int index, global::Containers.IStorage storage)
		{
			this._selection.OnDrag(index, storage);
			if (this._statusUid != string.Empty)
			{
				// Items may have moved between cells, so the highlight is recomputed for the
				// current status.
				this.Blink(true, this._statusUid);
			}
		}

		private void Refresh()
		{
			this._view.Refresh();
			Cell selected = this._selection.Selected;
			if (selected != null && selected.Thing != null)
			{
				// Use is updated only for Belt or Backpack selections and keeps its last state for
				// other containers. Split needs more than one item in the stack.
				if (this._selection.SelectedContainer.Storage.Uid.Equals("Belt") || this._selection.SelectedContainer.Storage.Uid.Equals("Backpack"))
				{
					this._view.SetUse(selected.Thing.Kind == ThingClass.Consumable || selected.Thing.Kind == ThingClass.Food);
				}
				this._view.SetSplit(selected.Quantity > 1);
				this._view.SetRemove(selected.Thing.IsDesctructable);
				return;
			}
			this._view.Deselect();
			this._view.SetUse(false);
			this._view.SetSplit(false);
			this._view.SetRemove(false);
		}

		/// <summary>
		/// The panel counts as paused whenever its view is not active in the hierarchy.
		/// </summary>
		public bool IsPaused
		{
			get
			{
				return !this._view.gameObject.activeInHierarchy;
			}
		}

		public void Step()
		{
			this._view.ShowInventoryFull(this.IsFull(this._inventory));
		}

		/// <summary>
		/// True only when no cell in any given storage is empty. Step passes just the backpack, so
		/// a free belt slot does not count.
		/// </summary>
		private bool IsFull(params global::Containers.IStorage[] storages)
		{
			foreach (global::Containers.IStorage storage in storages)
			{
				foreach (Cell cell in storage.Cells)
				{
					if (cell.Thing == null)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
