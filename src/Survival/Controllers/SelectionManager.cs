/*
 * Tracks one selected inventory cell across registered storages and applies click, drag, use,
 * consume, split and remove actions to it. Each registered storage is wrapped in a CellContainer
 * from the factory, and Selected and SelectedContainer hold the current pick. Two filter lists
 * gate actions: with none registered every check passes, otherwise one filter returning true is
 * enough. Redraw invokes the listeners after changes, and Refresh first clears every container's
 * selection, then redraws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Containers;
using Containers.Controllers;
using Containers.Models;
using Spreadsheets.Stepables;
using Survival.Signals;
using Survival.Windows;

namespace Survival.Controllers
{
	public partial class SelectionManager
	{
		private readonly List<IActivity> _activities;
		private readonly ContainersFactory _factory;
		private readonly List<Action> _listeners = new List<Action>();
		private readonly Windows.Consumator _consumator;
		private readonly List<CellContainer> _containers;
		/// <summary>
		/// Filters checked before selecting or dragging through Filter.
		/// </summary>
		private readonly List<Func<Cell, int, CellContainer, bool>> _filters;
		/// <summary>
		/// Filters checked before putting a cell into a slot through PutFilter.
		/// </summary>
		private readonly List<Func<Cell, int, CellContainer, bool>> _putFilter;
		public CellContainer SelectedContainer { get; private set; }
		public Cell Selected { get; private set; }

		public SelectionManager(List<IActivity> activities, ItemCrafted onItemCrafted, Consumator consumator, ContainersFactory factory)
		{
			_containers = new List<CellContainer>();
			_filters = new List<Func<Cell, int, CellContainer, bool>>();
			_putFilter = new List<Func<Cell, int, CellContainer, bool>>();
			_activities = activities;
			_factory = factory;
			_consumator = consumator;

			onItemCrafted.Listen(Refresh);
			// Descending priority, so OnUse tries the highest first: priorities 1, 5, 3 become 5,
			// 3, 1.
			_activities.Sort((a, b) => -a.Priority.CompareTo(b.Priority));
		}

		/// <summary>
		/// Walks containers in registration order, setting SelectedContainer on each one visited;
		/// LINQ evaluates lazily and stops at the first non-null cell, so SelectedContainer ends on
		/// the container holding it, or on the last container when none has a selection.
		/// </summary>
		private Cell GetSelected()
		{
			return _containers.Select(container =>
			{
				SelectedContainer = container;
				return container.Selected();
			}).FirstOrDefault(c => c != null);
		}

		/// <summary>
		/// Scans every empty cell in every container; the last one passing PutFilter is returned,
		/// or null when none passes.
		/// </summary>
		private Cell GetEmpty(Cell selected)
		{
			Cell empty = null;
			
			foreach(var container in _containers)
				foreach (var (cell, i) in container.Storage.Cells.Select((c, i) => (c, i)))
				{
					if (!cell.IsEmpty()) continue;
					if (PutFilter(selected, i, container))
					{
						empty = cell;
					}
				}

			return empty;
		}

		/// <summary>
		/// Position of the first selected cell in SelectedContainer, or -1 when there is no
		/// container or no selected cell.
		/// </summary>
		private int GetSelectedIndex()
		{
			int index = -1;
			if (SelectedContainer != null)
			{
				foreach (var cell in SelectedContainer.Storage.Cells)
				{
					index++;
					if (cell.Selected) return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Every storage gets a new container; duplicates are not checked.
		/// </summary>
		public void Register(params IStorage[] storages)
		{
			foreach (var storage in storages)
			{
				_containers.Add(_factory.Cell(storage));
			}
		}

		public void Filter(Func<Cell, int, CellContainer, bool> filter)
		{
			_filters.Add(filter);
		}
		
		/// <summary>
		/// Removal uses delegate equality, so the same delegate given to Filter must be passed
		/// here.
		/// </summary>
		public void Unfilter(Func<Cell, int, CellContainer, bool> filter)
		{
			_filters.Remove(filter);
		}
		
		public void PutFilter(Func<Cell, int, CellContainer, bool> filter)
		{
			_putFilter.Add(filter);
		}
		
		public void PutUnfilter(Func<Cell, int, CellContainer, bool> filter)
		{
			_putFilter.Remove(filter);
		}

		/// <summary>
		/// Clears a container's selection before dropping it; storages not registered are ignored.
		/// </summary>
		public void Unregister(params IStorage[] storages)
		{
			foreach (var storage in storages)
			{
				var container = Get(storage);
				if (container != null)
				{
					container.Deselect();
					_containers.Remove(container);
				}
			}
		}
		
		public void Listen(params Action[] refresh)
		{
			_listeners.AddRange(refresh);
		}
		
		public void Unlisten(params Action[] refresh)
		{
			foreach (var action in refresh)
				_listeners.Remove(action);
		}

		private CellContainer Get(IStorage storage)
		{
			// Matches by storage Uid, not by reference.
			return _containers.Find(x => x.Storage.Uid == storage.Uid);
		}

		/// <summary>
		/// With a selection present and the filter rejecting the clicked slot, the click only
		/// deselects. Otherwise any previous selection is cleared, and the clicked slot is selected
		/// when no container still reports a selected cell holding a thing.
		/// </summary>
		public void OnClick(int index, IStorage storage)
		{
			var container = Get(storage);

			if (container == null) return;
				
			if (!Filter(Selected, index , container) && Selected != null)
			{
				Deselect();
				return;
			}

			if (Selected != null)
			{
				Deselect();
			}
			
			var cell = GetSelected();

			if (cell == null || cell.Thing == null)
			{
				container.Select(index);
				Selected = GetSelected();
				SelectedContainer = container;
			}
			
			Redraw();
		}

		/// <summary>
		/// Drops the selected cell onto slot index of storage. Returns false when the storage is
		/// unknown or a filter rejects the move; otherwise swaps or combines into the target, fires
		/// the source storage and clears the selection.
		/// </summary>
		public bool OnDrag(int index, IStorage storage)
		{
			var container = Get(storage);
			
			if (container == null) return false;

			if (!Filter(Selected, index , container))
			{
				Deselect();
				return false;
			}

			container.Deselect();
				
			var target = storage.Cells[index];
			var cell = storage.Cells[index];

			if (Selected != null)
			{
				if (!PutFilter(cell, GetSelectedIndex(), SelectedContainer))
				{
					Deselect();
					return false;
				}

				container.SwapOrCombine(index, Selected);
				// Fires the source storage so its observers see the change as well.
				if (SelectedContainer != null) SelectedContainer.Storage.Fire();
				
				Deselect();
			}
			
			Redraw();

			return true;
		}

		/// <summary>
		/// Only the first activity that is actual for the backpack screen acts; if none is, nothing
		/// redraws.
		/// </summary>
		public void OnUse()
		{
			var cell = GetSelected();
			if (cell != null)
			{
				foreach (var activity in _activities)
				{
					if (activity.IsActual(ScreenState.Backpack))
					{
						activity.Act();
						Redraw();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Refresh runs even when nothing is selected.
		/// </summary>
		public void OnConsume()
		{
			var cell = GetSelected();
			if (cell != null)
			{
				_consumator.Consume(cell);
				SelectedContainer.Storage.Fire();
			}
			Refresh();
		}

		/// <summary>
		/// Moves half, rounded down, into an empty slot: quantity 5 moves 2 and keeps 3. Quantity
		/// must exceed 1, so at least one unit moves; with no empty slot nothing changes.
		/// </summary>
		public void OnSplit()
		{
			var cell = GetSelected();
			if (cell != null && cell.Quantity > 1)
			{
				var index = GetSelectedIndex();
					
				if (!Filter(Selected, index , SelectedContainer))
				{
					Deselect();
					return;
				}

				var half = cell.Quantity / 2;
				var empty = GetEmpty(cell);
				if (empty != null)
				{
					cell.Remove(half);
					empty.Put(cell.Thing, half);
				}		
			}
			Refresh();
		}

		/// <summary>
		/// Clears the cell only when its thing is destructible.
		/// </summary>
		public void OnRemove()
		{
			var cell = GetSelected();
			if (cell != null && cell.Thing != null)
			{
				if (cell.Thing.IsDesctructable)
				{
					cell.Reset();
					SelectedContainer.Storage.Fire();
				}
			}
			Refresh();
		}

		public void Deselect()
		{
			Selected = null;
			if (SelectedContainer != null)
			{
				SelectedContainer.Deselect();
				SelectedContainer = null;
			}
			Refresh();
		}

		private void Redraw()
		{
			foreach (var action in _listeners)
			{
				action();
			}
		}

		public void Refresh()
		{
			foreach (var container in _containers)
			{
				container.Deselect();
			}
			Redraw();
		}

		/// <summary>
		/// Example: no filters gives true; filters returning false and true give true; only false
		/// results give false.
		/// </summary>
		bool PutFilter(Cell cell, int index, CellContainer container)
		{
			return _putFilter.Count == 0 || _putFilter.Any(filter => filter.Invoke(cell, index, container));
		}
		
		bool Filter(Cell cell, int index, CellContainer container)
		{
			return _filters.Count == 0 || _filters.Any(filter => filter.Invoke(cell, index, container));
		}
	}
}
