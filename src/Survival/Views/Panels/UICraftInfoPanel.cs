/*
 * Detail panel for one craft recipe: it shows the icon, caption, description and resource
 * requirements, and switches among the craft, level and inventory buttons. A craft click runs the
 * onCraft function and plays the "created" animation if it returns true. Listen must run before
 * Unlisten, because Unlisten invokes _onRefresh with no null check.
 */
using System;
using Acme.Helpers;
using Acme.Localization.Controllers;
using Other.UISupport;
using InteractableInterface.StandartView;
using Survival.Widgets.Craft;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Zenject;

namespace Survival.Views.Panels
{
	public partial class UICraftInfoPanel : Acme.Gui.Abstractions.AbstractPanel
	{
		[SerializeField] private Image _icon;
		[SerializeField] private Text _caption;
		[SerializeField] private Text _description;

		[SerializeField] private Text _level;
		[SerializeField] private Animator _createdAnim;
		[SerializeField] private Text _created;
		
		[SerializeField] private Text _toolExistLabel;

		[SerializeField] private UICraftButton _craftButton;
		[SerializeField] private UICraftButton _inventoryButton;
		[SerializeField] private UICraftButton _levelPanel;
		[SerializeField] private UICraftResource[] _resources;
		[SerializeField] private InteractableComponent _interactable;
		
		[Inject] private readonly LocalizationManager _localization;

		[Inject] private readonly DiContainer _container;


		private Func<bool> _onCraft;
		private Action _onRefresh;
		private Action _onCraftStart;

		public void Listen(Action onCraftStart, Func<bool> onCraft, Action onInventory, Action onRefresh)
		{
			_onCraftStart = onCraftStart;
			_onCraft = onCraft;
			// The craft button receives both the start callback and OnCraft, which performs the
			// craft.
			_craftButton.Listen(_onCraftStart, OnCraft);
			_inventoryButton.Listen(onInventory);
			_onRefresh = onRefresh;
		}

		public override void Unlisten()
		{
			_craftButton.Unlisten();
			_inventoryButton.Unlisten();
			_onCraft = null;
			_onRefresh();
			_onRefresh = null;
		}

		public void SetLabel(bool cond)
		{
			_toolExistLabel.gameObject.SetActive(cond);
		}

		private void OnCraft()
		{
			// Ignores clicks while the craft button is still playing, so one animation cannot
			// trigger a second craft.
			if (_craftButton.Playing)
			{
				return;
			}

			var sucessCraft = _onCraft.Invoke();
			
			if (sucessCraft)
			{
				_createdAnim.SetTrigger("Action");
				// Unity cannot start a coroutine on an inactive GameObject, so it is started only
				// while the panel is active.
				if(gameObject.activeSelf)
					StartCoroutine(WaitForEndOfAnim());
			}

		}

		private IEnumerator WaitForEndOfAnim()
		{
			yield return null;
		}

		public void SetLevel(int level)
		{
			_craftButton.Deactivate();
			_levelPanel.Activate();
			_inventoryButton.Deactivate();
			
			// The localized "Level" string is used as a format pattern, with the level number as
			// argument {0}.
			_level.text = string.Format(_localization.Get("Crafting", "Level"), level);
		}

		public void SetPanel(string text)
		{
			_craftButton.Deactivate();
			_levelPanel.Activate();

			_level.text = text;
		}
		
		public void SetInventoryButton()
		{
			_craftButton.Deactivate();
			_levelPanel.Deactivate();
			_inventoryButton.Activate();
		}

		public void SetLocked(int points)
		{
			_craftButton.Deactivate();
			_levelPanel.Deactivate();

			_interactable.enabled = false;
		}

		public void SetCraft(bool active)
		{
			// The craft button ends up active only when active is true; the interactable component
			// follows the same flag.
			_craftButton.Activate();
			_levelPanel.Deactivate();
			_inventoryButton.Deactivate();
			
			if (active)
			{
				_craftButton.Activate();
			}
			else
			{
				_craftButton.Deactivate();
			}

			_interactable.enabled = active;
		}

		public void SetInfo(string header, string description, string icon, Icon[] resources)
		{
			SetCreated($"+1 {header}");

			_caption.text = header;
			_description.text = description;
			UISupport.SetSprite(_icon, icon);

			var index = 0;
			// index advances only over non-null slots, so resources must hold one entry per
			// non-null slot, packed in order. Example: slots [A, null, B] with resources [r0, r1]
			// gives A → r0 and B → r1. A null entry shows that slot as empty.
			for (int i = 0; i < _resources.Length; i++)
			{
				if (_resources[i] != null)
				{
					var resource = resources[index];
					if (resource != null)
					{
						_resources[i].Set(resource.Sprite, resource.Require, resource.Total);
					}
					else
					{
						_resources[i].ShowEmpty();
					}

					index++;
				}
				else
				{
					_resources[i]?.ShowEmpty();
				}
			}
		}

		public void SetCreated(string text)
		{
			_created.text = text;
		}

		public void Deselect()
		{
			_icon.enabled = false;
			_caption.text = string.Empty;
			_description.text = string.Empty;
			foreach (var resource in _resources)
			{
				resource?.ShowEmpty();
			}
		}

		/// <summary>
		/// One resource requirement: a sprite name, the amount required and the total the player
		/// has.
		/// </summary>
		public class Icon
		{
			public string Sprite;
			public int Total;
			public int Require;
		}
	}
}
