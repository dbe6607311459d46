/*
 * Connects the status bar view to the show and hide status signals. Listen subscribes both
 * handlers; Unlisten removes them and logs an error instead of throwing if Zenject rejects
 * removing the show handler.
 */
using Zenject;
using Survival.Signals;
using Survival.Views.Panels;

namespace Survival.Windows.Panels
{
    public class StatusManager
    {
        private readonly UIHudStatusBar _view;
        private readonly StatusSignals _status;

        public StatusManager(UIHudStatusBar view, StatusSignals status)
        {
            _view = view;
            _status = status;
        }

        public void Listen()
        {
            _status.Show.Listen(_view.ShowStatus);
            _status.Hide.Listen(_view.HideStatus);
        }

        public void Unlisten()
        {
            _status.Hide.Unlisten(_view.HideStatus);
            // Hide is already removed before this point, so a failure here still leaves that
            // handler unsubscribed.
            try
            {
                _status.Show.Unlisten(_view.ShowStatus);
            }
            catch (ZenjectException)
            {
                UnityEngine.Debug.LogError("[StatusManage.Unlisten] Zenject Error Unlisten ShowStatus");
            }
        }
    }
}
