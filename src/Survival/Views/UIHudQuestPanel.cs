/*
 * HUD panel that shows quests in a fixed pool of buttons. Add takes an inactive button, Remove
 * hides it, and Highlight and Shade restyle the button matching a uid. Listen wires clicks to
 * report the button's uid and registers a callback that runs when the panel is enabled.
 */
using System;
using System.Linq;
using Acme.Gui.Abstractions;
using Survival.Widgets;
using UnityEngine;

namespace Survival.Views
{
	public class UIHudQuestPanel :  AbstractPanel
	{
		[SerializeField] private UIQuestButton[] _buttons;

		private Action _onActive;
		
		public UIHudQuestPanel()
		{
			
		}

		public void Add(string uid, Sprite icon)
		{
			try 
			{
				// An inactive button is a free slot. When every button is active, the quest is not
				// shown.
				UIQuestButton button = _buttons.FirstOrDefault(x => !x.gameObject.activeInHierarchy);
				
				if (button == null)
				{
					return;
				}

				button.Show(uid, icon);
				button.Highlight();
			}
			catch (InvalidOperationException) 
			{
			} 
		}

		public void Remove(string uid)
		{
			UIQuestButton button = _buttons.FirstOrDefault(x => x.Uid == uid);
			
			if (button != null)
			{
				button.Hide();
			} 
		}

		public void Highlight(string uid)
		{
			UIQuestButton button = _buttons.FirstOrDefault(x => x != null && x.Uid == uid);
			
			if (button != null)
			{
				button.Highlight();
			} 
		}

		public void Shade(string uid)
		{
			UIQuestButton button = _buttons.FirstOrDefault(x => x.Uid == uid);
			
			if (button != null)
			{
				button.Shade();
			}
		}

		public void Listen(Action<string> onClick, Action onActive)
		{
			_onActive = onActive;
			
			for (int i = 0; i < _buttons.Length; ++i)
			{
				// The button is copied to a local so that each closure reads the Uid of its own
				// button at click time, which reflects whatever quest was last shown on it.
				UIQuestButton button = _buttons[i];
				_buttons[i].Listen(() => onClick.Invoke(button.Uid));
			}
		}

		public override void Unlisten()
		{
			foreach (UIQuestButton button in _buttons)
			{
				// The Unity object check skips buttons that are missing or destroyed.
				if (button)
				{
					button.Unlisten();
				}
			}
		}

		private void OnEnable()
		{
			// Runs on each enable, but only after Listen has supplied the callback.
			_onActive?.Invoke();
		}
	}
}
