/*
 * Exit popup for the map that pauses the game while shown and closes itself with Hide(null)
 * instead of firing a back signal. It shows no banner.
 */
using UnityEngine;
using Zenject;
using Acme.Gui.Abstractions;
using Survival.Controllers;
using Survival.Views.UIView;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Advertising;

namespace Survival.Windows
{
    public class ExitFromGameManagerForMap : AbstractWindowManager, IPopUp
    {
        private readonly UIExitFromGameView _view;
        private readonly PlayerManager _playerManager;
        private readonly Installers.Pause _pause;

        public ExitFromGameManagerForMap(
            UIExitFromGameView view,
            PlayerManager playerManager,
            Installers.Pause pause)
                : base(view)
        {
            _view = view;
            _playerManager = playerManager;
            _pause = pause;
        }

        public override void Listen()
        {
            _view.Listen(OnClose, OnClose, OnBack);
        }

        public override void Show()
        {
            base.Show();
            // Paused here and unpaused only on the close path.
            _pause.Fire(true);
        }

        private void OnClose()
        {
            _pause.Fire(false);
            Hide(null);
        }

        private void OnBack()
        {
            // Unlike the in-game exit popup, this path does not save the player and does not
            // unpause before quitting.
            Hide(null);
            _view.QuitGame();
        }
    }
}
