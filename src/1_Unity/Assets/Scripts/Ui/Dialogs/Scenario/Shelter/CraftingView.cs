using System;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;

namespace Survival.Views
{
    public partial class UICraftingView : AbstractWindowPrefab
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

        public void AttachRecipes(IPanel panel)
        {
            panel.Attach(_main);
        }

        public void AttachInfo(IPanel panel)
        {
            panel.Attach(_secondary);
        }

        public void DetachPanel(IPanel panel)
        {
            panel.Detach();
        }
    }
}
