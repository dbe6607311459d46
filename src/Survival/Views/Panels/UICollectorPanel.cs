/*
 * Collector station panel with up to two extra output cells, each unlocked by a video button.
 * _available records which indices have been unlocked. ShowButtonsOpenCells chooses, for each
 * index that is still locked, whether to show the video button, the no-video marker or the
 * no-internet marker. OpenCraftWindow clears and shows every output cell whatever the recipe.
 */
using System;
using Acme.Helpers;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using UnityEngine;

namespace Survival.Views.Panels
{
	public partial class UICollectorPanel : UIStationAbstractPanel
	{
		[SerializeField] private UIBlinkButton[] _videos;
		[SerializeField] private GameObject[] _noInternetMedium;
		[SerializeField] private GameObject[] _noVideo;

		/// <summary>
		/// Fixed at two entries, indexed in parallel with _videos, _noInternetMedium and _noVideo,
		/// so those arrays should hold no more than two items.
		/// </summary>
		private readonly bool[] _available = new bool[2];
		public bool[] Available => _available;

		/// <summary>The extra cell of the index is open: its video button goes.</summary>
		public void Deactivate(int index, bool immediately)
		{
			// True means the index is unlocked, and ShowButtonsOpenCells then keeps all three
			// indicators hidden for it.
			_available[index] = true;
			_videos[index].gameObject.SetActive(false);
			_noInternetMedium[index].SetActive(false);
			_noVideo[index].SetActive(false);
		}

		public override void ContainerRegister()
		{
			// Replaces the base registration with a single "Output" container built from the input
			// prefab and grid.
			_containers.Add("Output", new Container(_cellInputPrefab, _gridInput));
		}

		public void Listen(string headerLable, Action onCollect, Action onVideo, Action<int> onOpenCell,
			UIDragItem dragItem)
		{
			Listen(headerLable, onCollect, dragItem, onVideo);
			
			int counter = 0;
			foreach (var buttonVideo in _videos)
			{
				int i = counter;
				buttonVideo.GetComponent<CanvasGroup>().alpha = 1;
				buttonVideo.transform.localScale = new Vector3(1, 1, 1);
				buttonVideo.Listen(() => onOpenCell(i));
				
				buttonVideo.Activate();
				counter++;
			}
		}
		
		private void OnEnable()
		{
			Debug.Log("[UICollectorPanel] <color=red>Active</color>");
		}

		public override void Unlisten()
		{
			Debug.Log("[UICollectorPanel] <color=red>Unlisten</color>");
			base.Unlisten();
			
			foreach (var buttonVideo in _videos)
			{
				buttonVideo.Unlisten();
			}
		}

		public void ShowButtonsOpenCells(bool show, bool noInternet)
		{
			// Hides every indicator first, so at most one indicator per index is visible after the
			// call.
			for (int i = 0; i < _videos.Length; i++)
			{
				_videos[i].gameObject.SetActive(false);
				_noInternetMedium[i].gameObject.SetActive(false);
				_noVideo[i].gameObject.SetActive(false);
			}

			// Example: noInternet false, show true, _available {true, false} gives only video
			// button 1. With noInternet true, only the no-internet marker of index 1 is shown.
			if (!noInternet)
			{
				for (int i = 0; i < _videos.Length; i++)
				{
					if (show)
					{
						_videos[i].gameObject.SetActive(!_available[i]);
					}
					else
					{
						_noVideo[i].gameObject.SetActive(!_available[i]);
					}
				}
			}
			else
			{
				for (int i = 0; i < _videos.Length; i++)
				{
					_noInternetMedium[i].gameObject.SetActive(!_available[i]);
				}
			}
		}

		public override void OpenCraftWindow(Survival.Models.StationRecipe reciept)
		{
			var container = GetConteiner("Output");
			
			for (int i = 0; i < container.Cells.Length; i++)
			{
				var cell = container.Cells[i];
				cell.Clear();
				cell.gameObject.SetActive(true);
			}
		}
	}
}
