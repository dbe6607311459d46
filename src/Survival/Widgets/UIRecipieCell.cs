using System;
using InteractableInterface.StandartView;
using Other.UISupport;
using Survival.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets
{
	/// <summary>A station's recipe in its list: the result's icon and amount, lit when the backpack holds what it
	/// consumes; a tap reports it.</summary>
	public class UIRecipieCell : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField] private Image _icon;
		[SerializeField] private Text _amount;
		[SerializeField] private GameObject _canCreate;
		[SerializeField] private InteractableComponent _interactable;

		private Action _onClick;

		public InteractableComponent InteractableComponent => _interactable;

		public void Set(StationRecipe recipe, bool canCreate)
		{
			var result = recipe.Result[0];
			_icon.SetSprite(result.Item.Icon);
			_amount.text = result.Amount.ToString();
			CanCreate(canCreate);
		}

		public void CanCreate(bool canCreate)
		{
			_canCreate.SetActive(canCreate);
		}

		public void Listen(Action onClick)
		{
			_onClick = onClick;
		}

		public void Unlisten()
		{
			_onClick = null;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			_onClick?.Invoke();
		}
	}
}
