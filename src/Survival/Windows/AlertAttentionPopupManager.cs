/*
 * A popup manager that opens an attention alert for a given id, fills it from localization, and
 * fires the shared back signal when the view is closed.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Survival.Views.UIView;

namespace Survival.Windows
{
    public class AlertAttentionPopupManager : AbstractWindowManager, IOpen<string>, IPopUp
    {
        private readonly UIAlertAttentionPopup _view;
        private readonly OnBack _onBack;
        private readonly LocalizationManager _localization;

        public AlertAttentionPopupManager(UIAlertAttentionPopup view, 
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

        public void Open(string uid)
        {
            // The header and attention lines use fixed keys; only the description depends on uid,
            // so "NoInternet" reads "Popups.NoInternet.Description".
            string header = _localization.Get("Popups.Alert.Header");
            string description = _localization.Get("Popups."+uid+".Description");
            string attention = _localization.Get("Popups.Alert.Attention");
            // Refresh takes its arguments in the order header, attention, description.
            _view.Refresh(header, attention, description);
        }

        private void OnClose()
        {
            _onBack.Fire();
        }
    }
}
