using System;
using Containers;
using Other.UISupport;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets
{
	/// <summary>One cell of a container on screen: a tap reports the cell; an item dragged from a cell and dropped on
	/// another reports the cell it was dropped on (the dragged one was selected when the drag began).</summary>
	public class UIDragItemCell : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
	{
		// The cell being dragged and the one it was dropped on (a drop comes before the end of the drag).
		private static UIDragItemCell _dragged;
		private static GameObject _dropTarget;

		[SerializeField] private Image _icon;
		[SerializeField] private Image _background;
		[SerializeField] private Text _amount;
		[SerializeField] private Image _durability;
		[SerializeField] private GameObject _selected;
		[SerializeField] private GameObject _blink;

		private int _index;
		private IStorage _storage;
		private UIDragItem _dragItem;
		private Action<int, IStorage> _onClick;
		private Action<int, IStorage> _onDrag;
		private Action _onStartDrag;
		private Action<GameObject> _onEndDrag;
		private Action _onSet;
		private string _sprite = string.Empty;

		public void Listen(int index, Action<int, IStorage> onClick, Action<int, IStorage> onDrag, UIDragItem dragItem, IStorage storage)
		{
			_index = index;
			_onClick = onClick;
			_onDrag = onDrag;
			_dragItem = dragItem;
			_storage = storage;
		}

		public void Unlisten()
		{
			_onClick = null;
			_onDrag = null;
		}

		public void ListenEndDrag(Action onStart, Action<GameObject> onEnd)
		{
			_onStartDrag = onStart;
			_onEndDrag = onEnd;
		}

		public void UnlistenEndDrag()
		{
			_onStartDrag = null;
			_onEndDrag = null;
		}

		/// <summary>Calls back when an item is next set into the cell.</summary>
		public void ListenSet(Action onSet)
		{
			_onSet = onSet;
		}

		public void UnlistenSet()
		{
			_onSet = null;
		}

		public void Set(string sprite, string amount, float durability)
		{
			_sprite = sprite;
			_icon.SetSprite(sprite);
			_amount.text = amount;
			_durability.gameObject.SetActive(durability > 0f);
			_durability.fillAmount = durability;
			_onSet?.Invoke();
		}

		/// <summary>What the cell asks for while it is empty (a station's input): a faded icon and the amount.</summary>
		public void SetBackground(string sprite, string amount)
		{
			_background.SetSprite(sprite);
			_amount.text = amount;
		}

		public void Clear()
		{
			_sprite = string.Empty;
			_icon.SetSprite(string.Empty);
			_amount.text = string.Empty;
			_durability.gameObject.SetActive(false);
			Deselect();
		}

		public void Select()
		{
			_selected.SetActive(true);
		}

		public void Deselect()
		{
			_selected.SetActive(false);
		}

		public void SetBlink(bool cond)
		{
			_blink.SetActive(cond);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			_onClick?.Invoke(_index, _storage);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (_storage == null || _storage.Cells[_index].IsEmpty()) return;
			_dragged = this;
			_dropTarget = null;
			if (!_storage.Cells[_index].Selected) _onClick?.Invoke(_index, _storage);
			if (_dragItem != null) _dragItem.SetItem(_sprite, _amount.text);
			_onStartDrag?.Invoke();
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (_dragged == this && _dragItem != null) _dragItem.transform.position = eventData.position;
		}

		public void OnDrop(PointerEventData eventData)
		{
			if (_dragged == null) return;
			_dropTarget = gameObject;
			_onDrag?.Invoke(_index, _storage);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (_dragged != this) return;
			if (_dragItem != null) _dragItem.SetItem(string.Empty);
			var target = _dropTarget;
			_dragged = null;
			_dropTarget = null;
			_onEndDrag?.Invoke(target);
		}
	}
}
