/*
 * This class only ever adds cell widgets. Initialize grows the list to match the storage, Listen
 * hands each widget its index and callbacks, and Refresh copies each storage cell's item,
 * quantity, durability and selection onto its widget. Listen may come before or after Initialize,
 * because the stored callbacks are also given to cells made later.
 */
using System;
using System.Collections.Generic;
using Containers;
using InteractableDescription.Views;
using UnityEngine;
using Zenject;

namespace Survival.Widgets
{
	/// <summary>A container's cells on screen, one cell widget per storage cell (made from the cell prefab as the
	/// storage grows, injected), drawn from the storage on Refresh; a cell that describes its item is handed the item.</summary>
	public class UIDragContainerDisplay : MonoBehaviour
	{
		[SerializeField] private UIDragItemCell _cellPrefab;

		[Inject] private DiContainer _container;

		internal readonly List<UIDragItemCell> _cells = new List<UIDragItemCell>();

		private IStorage _storage;
		private Action<int, IStorage> _onClick;
		private Action<int, IStorage> _onDrag;
		private UIDragItem _dragItem;

		public List<UIDragItemCell> Cells => _cells;

		public void Initialize(IStorage storage)
		{
			_storage = storage;
			while (_cells.Count < storage.Cells.Length)
			{
				var cell = _container.InstantiatePrefab(_cellPrefab, transform).GetComponent<UIDragItemCell>();
				cell.gameObject.SetActive(true);
				_cells.Add(cell);
				// A cell made after Listen gets the stored callbacks here; its index is Count
				// minus one, taken after the Add.
				if (_onClick != null) cell.Listen(_cells.Count - 1, _onClick, _onDrag, _dragItem, _storage);
			}
			Refresh();
		}

		public void Listen(Action<int, IStorage> onClick, Action<int, IStorage> onDrag, UIDragItem dragItem)
		{
			_onClick = onClick;
			_onDrag = onDrag;
			_dragItem = dragItem;
			for (var i = 0; i < _cells.Count; i++)
			{
				_cells[i].Listen(i, onClick, onDrag, dragItem, _storage);
			}
		}

		public void Listen(Action<int> onClick)
		{
			// The single-index callback is wrapped so that it ignores the storage, with no drag
			// callback and no drag item.
			Listen((index, storage) => onClick(index), null, null);
		}

		public void Unlisten()
		{
			_onClick = null;
			_onDrag = null;
			foreach (var cell in _cells)
			{
				cell.Unlisten();
			}
		}

		public void Refresh()
		{
			if (_storage == null) return;
			// The loop is bounded by both lengths, so neither list is indexed past its end.
			for (var i = 0; i < _cells.Count && i < _storage.Cells.Length; i++)
			{
				var cell = _storage.Cells[i];
				var description = _cells[i].GetComponent<ItemObjectDescription>();
				if (description != null) description.SetItem(cell.Thing);
				if (cell.Thing == null)
				{
					_cells[i].Clear();
					continue;
				}
				// The durability bar shows only for things that have durability; passing 0 makes
				// Set hide it.
				_cells[i].Set(cell.Thing.Icon, cell.Quantity.ToString(), cell.Thing.Durability > 0 ? cell.DurabilityPercent : 0f);
				if (cell.Selected) _cells[i].Select();
				else _cells[i].Deselect();
			}
		}
	}
}
