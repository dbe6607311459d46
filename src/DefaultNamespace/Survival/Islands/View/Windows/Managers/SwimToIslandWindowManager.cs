/*
 * Drives the swim-to-island popup by filling its view with an island's figures, description and
 * icon, and by handling its buttons. SetIslandManager must be called before Swim is pressed, since
 * OnSwim reads the island's model. A TimerId of 0 means the island can be reached at once.
 * Otherwise a paid video is offered, and a successful view fires EndGameTimer with that timer id.
 */
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using DefaultNamespace.Survival.Islands;
using DefaultNamespace.Survival.Islands.View.Windows.View;
using Installers;

namespace DefaultNamespace.Survival.Islands.View.Windows.Managers
{
	public class SwimToIslandWindowManager : AbstractWindowManager, IPopUp
	{
		private readonly SwimToIslandWindow _view;
		private readonly OnBack _onBack;
		private readonly LocalizationManager _localizationManager;
		private readonly PaidAdvertise _advertise;
		private readonly EndGameTimer _endGameTimer;
		
		private IslandManager _island;
		
		public SwimToIslandWindowManager(SwimToIslandWindow view, OnBack onBack, LocalizationManager localizationManager, PaidAdvertise advertise, EndGameTimer endGameTimer) : base(view)
		{
			_view = view;
			_onBack = onBack;
			_localizationManager = localizationManager;
			_advertise = advertise;
			_endGameTimer = endGameTimer;
		}
		
		public override void Listen()
		{
			_view.Listen(OnClose, OnSwim);
		}

		
		private void OnClose()
		{
			_onBack.Fire();
		}
		

		public void SetIslandManager(IslandManager island)
		{
			_island = island;
			_view.SetAvailableIsland(island.GetModel());
		}

		public void SetParameters(float distance, int time, int enemies)
		{
			_view.SetTxtParameters(distance, time, enemies);
		}

		public void SetDescription(string desc)
		{
			// desc serves both as the key in the Islands localization table and as the icon's
			// sprite name.
			_view.SetTextDescription(_localizationManager.Get("Islands", desc));
			_view.SetIcon(desc);
		}

		
		private void OnSwim()
		{
			if (_island.GetModel().TimerId == 0)
			{
				// The popup closes before the move to the island starts.
				OnClose();
				_island.StartMovingToIsland();
				return;
			}
			
			_advertise.Show(Advertise.Video, OnShowVideo);
		}

		private void OnShowVideo(AdvertiseResult result)
		{
			// Any result other than success leaves the timer running.
			if (result != AdvertiseResult.Success)
			{
				return;
			}

			_endGameTimer.Fire(_island.GetModel().TimerId);
		}
	}
}
