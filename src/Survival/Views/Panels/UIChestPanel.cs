/*
 * Shows a storage inventory in a drag container next to a row of video buttons. Each button
 * reports its array index to the onVideo callback and is hidden by Deactivate with the same index.
 */
using Acme.Gui.Abstractions;
using Acme.Helpers;
using Containers;
using Survival.Widgets;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Survival.Views.Panels
{
	public partial class UIChestPanel : AbstractPanel
	{
		[SerializeField] private Text _headerLabel;
		[SerializeField] private UIDragContainerDisplay _inventory;
		[SerializeField] private UIBlinkButton[] _videos;

		/// <summary>The cell of the index is open: its video button goes.</summary>
		public void Deactivate(int index, bool immediately)
		{
			_videos[index].gameObject.SetActive(false);
		}

		public void Set(IStorage storage)
		{
			_inventory.Initialize(storage);
		}

		public void Listen(string headerLable, Action<int, IStorage> onClick, Action<int, IStorage> onDrag, Action<int> onVideo, UIDragItem dragItem)
		{
			_headerLabel.text = headerLable;
			_inventory.Listen(onClick, onDrag, dragItem);
			int counter = 0;

			foreach (var buttonVideo in _videos)
			{
				// Copies the loop counter so each lambda captures its own index instead of the
				// final count.
				int i = counter;
				buttonVideo.GetComponent<CanvasGroup>().alpha = 1;
				buttonVideo.transform.localScale = new Vector3(1, 1, 1);
				// The button at position 2 calls onVideo(2) when clicked.
				buttonVideo.Listen(() => onVideo(i));
				
				buttonVideo.Activate();
				counter++;
			}
		}

		public override void Unlisten()
		{
			foreach (var buttonVideo in _videos)
			{
				buttonVideo.Unlisten();
			}

			_inventory.Unlisten();
		}

		public void Blink()
		{
			foreach (var video in _videos)
			{
				video.Blink();
			}
		}

		public void Off()
		{
			foreach (var video in _videos)
			{
				video.Off();
			}
		}


		public void Refresh()
		{
			_inventory.Refresh();
		}
	}
}
