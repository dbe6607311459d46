/*
 * View of the swim-to-island popup. The manager pushes distance, travel time, enemy count,
 * description and icon into it, and SetAvailableIsland supplies the island model, which must be
 * set before the first Update. Each frame, Update uses the model's TimerId to choose between the
 * normal view with the swim button and the waiting view with the wait button. While a timer runs
 * it shows the remaining time. When that reaches zero it clears TimerId and marks the island
 * available, so the next frame shows the normal view.
 */
using Acme.Localization.Controllers;
using DefaultNamespace.Survival.Islands;
using DefaultNamespace.Survival.Islands.Windows.View;
using Other.UISupport;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace DefaultNamespace.Survival.Islands.View.Windows.View
{
	public partial class SwimToIslandWindow : UIPopupWindow1Button
	{
		[Inject]
		private LocalizationManager _localization;
		[Inject]
		private Acme.Utils.GameTimer _gameTimer;
		
		[SerializeField]
		private GameObject _standartView;
		[SerializeField]
		private GameObject _waitingView;
		[SerializeField]
		private GameObject _buttonSwim;
		[SerializeField]
		private GameObject _buttonWait;
		
		[SerializeField]
		private Text _description;
		[SerializeField]
		private Text _distance;
		[SerializeField]
		private Text _time;
		[SerializeField]
		private Text _enemies;
		[SerializeField]
		private Image _icon;
		[SerializeField]
		private Text _waitingTimer;
		[SerializeField]
		private Text _descr;
		
		private IslandModel _model;
		
		public void SetTxtParameters(float dist, int time, int enemies)
		{
			_distance.text = dist.ToString("F2") + _localization.Get("Distance", "Metre");
			_enemies.text = enemies.ToString();
			
			// time is in seconds; e.g. 125 gives 2 minutes 5 seconds, while 45 shows only the
			// seconds.
			int minutes = time / 60;
			int seconds = time % 60;

			if (minutes <= 0)
			{
				_time.text = seconds + _localization.Get("Time", "Seconds");
			}
			else
			{
				_time.text = minutes + _localization.Get("Time", "Minute") + " " + seconds + _localization.Get("Time", "Seconds");
			}
		}

		public void SetIcon(string sprite)
		{
			UISupport.SetSprite(_icon, sprite);
		}

		public void SetTextDescription(string text)
		{
			_description.text = text.ToUpper();
		}

		public void SetAvailableIsland(IslandModel model)
		{
			_model = model;

			Debug.Log("Available=" + model.Available + ", timerId = " + _model.TimerId);
		}

		public void StopTimer()
		{
			_gameTimer.StopTimer(_model.TimerId);
		}

		private void Update()
		{
			_descr.text = _model.TimerId == 0 ? _localization.Get("IslandWindow", "Label"):_localization.Get("Island", "DeblockAfterVideo");

			_standartView.SetActive(_model.TimerId==0);
			_waitingView.SetActive(_model.TimerId!=0);

			_buttonSwim.SetActive(_model.TimerId==0);
			_buttonWait.SetActive(_model.TimerId!=0);
			
			if (_model.TimerId == 0)
			{
				return;
			}
			
			float remainingTime = _gameTimer.GetRemainingTime(_model.TimerId);

			if (remainingTime == 0)
			{
				_model.TimerId = 0;
				_model.Available = true;
				return;
			}
			
			// The fraction of a second is dropped; e.g. 3725.6 remaining shows as 01:02:05.
			int totalSeconds = (int)remainingTime;

			int hours = totalSeconds / 3600;
			int minutes = totalSeconds % 3600 / 60;
			int secondss = totalSeconds % 3600 % 60;
			
			_waitingTimer.text = hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + secondss.ToString("D2");
		}
	}
}
