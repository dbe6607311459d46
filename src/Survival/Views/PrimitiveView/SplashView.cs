/*
 * Fills an item-received splash from an ItemAdd and triggers its Show animation half a second
 * later through a tween delay. Icon and name are replaced only when given, so missing values keep
 * the previous ones.
 */
using Acme.Helpers;
using DG.Tweening;
using Survival.Views.PrimitiveView.Models;
using UnityEngine;

namespace Survival.Views.PrimitiveView
{
	public partial class SplashView : MonoBehaviour
	{
		[SerializeField] private UnityEngine.UI.Image _itemImage;
		[SerializeField] private UnityEngine.UI.Text _itemTitle;
		[SerializeField] private SubMessage[] _messages;
		[SerializeField] private Animator _animItem;

		public void ShowItemGet(ItemAdd item)
		{
			if (item.Icon != null)
			{
				_itemImage.sprite = item.Icon;
			}

			if (!string.IsNullOrEmpty(item.Name))
			{
				_itemTitle.text = item.Name;
			}

			if (item.Subs == null || item.Subs.Length == 0)
			{
				DisableAllSubs();
			}
			else
			{
				// Slots fill in order: with three slots and two subs, slots 0 and 1 are set and
				// slot 2 is deactivated; subs beyond the slot count are dropped.
				int current = 0;
				foreach (var message in _messages)
				{
					if (current + 1 > item.Subs.Length)
					{
						if (message != null)
						{
							message.Deactivate();
						}
					}
					else
					{
						if (message != null)
						{
							message.Activate();
							message.Set(item.Subs[current].Icon, item.Subs[current].Text);
						}
					}

					current++;
				}
			}

			DOVirtual.DelayedCall(0.5f, () => { _animItem.SetTrigger("Show"); });
		}

		private void DisableAllSubs()
		{
			foreach (var message in _messages)
			{
				message.Deactivate();
			}
		}
	}
}
