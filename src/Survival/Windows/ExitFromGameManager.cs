/*
 * Exit-confirmation popup that pauses the game and shows a bottom banner while open. Both close
 * callbacks unpause, hide the banner and fire back, and the third callback saves the player before
 * the view quits the game.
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
    public class ExitFromGameManager : AbstractWindowManager, IPopUp
    {
        private readonly UIExitFromGameView _view;
        private readonly PlayerManager _playerManager;
        private readonly OnBack _onBack;
        private readonly BannerController _banner;
        private readonly Installers.Pause _pause;

        public ExitFromGameManager(
            UIExitFromGameView view,
            PlayerManager playerManager,
            OnBack onBack,
            BannerController banner,
            Installers.Pause pause)
                : base(view)
        {
            _view = view;
            _playerManager = playerManager;
            _onBack = onBack;
            _banner = banner;
            _pause = pause;
        }

        public override void Listen()
        {
            // The view's first two callbacks both close the popup; only the third leads to
            // quitting.
            _view.Listen(OnClose, OnClose, OnBack);
        }

        public override void Show()
        {
            // The base window is shown first, and then the banner appears and the pause starts.
            base.Show();

            _banner.Show(BannerPosition.BottomCenter, BannerPlace.ExitScreen);
            _pause.Fire(true);
        }

        private void OnClose()
        {
            _pause.Fire(false);
            _banner.Hide();
            _onBack.Fire();
        }

        private void OnBack()
        {
            // Saving runs before QuitGame so the player's progress is written before the
            // application exits.
            _playerManager.Save();
            _view.QuitGame();
        }
    }
}
