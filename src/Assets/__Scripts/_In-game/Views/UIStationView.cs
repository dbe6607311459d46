using System;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Survival.Widgets.Buttons;
using Survival.Widgets.Panels;

namespace Survival.Views
{
    public class UIStationView : AbstractWindowPrefab
    {
        public void Listen(Action onClose)
        {
            _close.Listen(onClose);
            ListenClose(onClose);
        }

        public override void Unlisten()
        {
            _close.Unlisten();
        }

        public void AttachMain(IPanel panel)
        {
            panel.Attach(_main);
        }

        public void AttachSecondary(IPanel panel)
        {
            panel.Attach(_secondary);
        }
    }
}
