/*
 * Shows one recipe's name and icon and reports a tap as the index given to Listen. Until Listen,
 * or after Unlisten, the callback is null and a tap does nothing.
 */
using System;
using InteractableInterface.StandartView;
using Other.UISupport;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets
{
	/// <summary>A recipe in the crafting window's list: its name and icon; a tap reports its index.</summary>
	[RequireComponent(typeof(InteractableComponent))]
	public class UIRecipeSlot : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField] private Text _name;
		[SerializeField] private Image _icon;
		[SerializeField] private GameObject _selected;

		private int _index;
		private Action<int> _onSelect;

		public void Set(string name, string icon)
		{
			_name.text = name;
			_icon.SetSprite(icon);
		}

		public void Listen(int index, Action<int> onSelect)
		{
			_index = index;
			_onSelect = onSelect;
		}

		public void Unlisten()
		{
			_onSelect = null;
		}

		/// <summary>
		/// Select and Deselect only switch the marker object on or off. Nothing here deselects the
		/// other slots.
		/// </summary>
		public void Select()
		{
			_selected.SetActive(true);
		}

		public void Deselect()
		{
			_selected.SetActive(false);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			_onSelect?.Invoke(_index);
		}
	}
}
