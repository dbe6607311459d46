/*
 * A popup manager that fills a plain alert from localization for the given id and fires the back
 * signal when the alert is closed.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Survival.Views.UIView;

namespace Survival.Windows
{
    public class AlertPopupManager : AbstractWindowManager, IOpen<string>, IPopUp
    {
        private readonly UIAlertPopup _view;
        private readonly OnBack _onBack;
        private readonly LocalizationManager _localization;

        public AlertPopupManager(UIAlertPopup view, 
            OnBack onBack, LocalizationManager localization)
            : base(view)
        {
            _view = view;
            _onBack = onBack;
            _localization = localization;
        }

        public override void Listen()
        {
            _view.Listen(OnClose);
        }
      
        public override void Unlisten()
        {
            _view.Unlisten();
        }

        public override void Show()
        {
            base.Show();
        }

        public void Open(string uid)
        {
            // Both keys are built from uid: for an id X it reads "Popups.X.Header" and
            // "Popups.X.Description".
            string header = _localization.Get("Popups."+uid+".Header");
            string description = _localization.Get("Popups."+uid+".Description");
            _view.Refresh(header, description);
        }
        
        private void OnClose()
        {
            _onBack.Fire();
        }
    }
}
