/*
 * Runs the "no boat" popup. Listen puts the view into popup layout and binds its close and build
 * buttons. Closing fires the back signal and restores the normal layout; building first closes and
 * then opens crafting for the boat.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using DefaultNamespace.Survival.Islands.View.Windows.View;
using JetBrains.Annotations;
using Survival.Windows.Panels;
using UnityEngine;

namespace DefaultNamespace.Survival.Islands.View.Windows.Managers
{
    public partial class NoBoatWindowManager : AbstractWindowManager, IPopUp
    {
        private readonly NoBoatWindow _view;
        private readonly OnBack _onBack;
        private readonly HudControlsManager _hudControls;
        private readonly LocalizationManager _localizationManager;

        public NoBoatWindowManager(
            NoBoatWindow view,
            OnBack onBack,
            HudControlsManager hudControls,
            LocalizationManager localizationManager) : base(
            view)
        {
            _view = view;
            _onBack = onBack;
            _hudControls = hudControls;
            _localizationManager = localizationManager;
        }

        public override void Listen()
        {
            // The popup layout set here is undone in OnClose, so every way out of the window must
            // go through OnClose.
            _view.SetPopupTransofrm();
            _view.Listen(OnClose, OnBuild);
        }

        private void OnClose()
        {
            _onBack.Fire();
            _view.SetNormalTransform();
        }

        public void SetDescription(string desc)
        {
            // The description is a key that is looked up in the "Islands" localization table, not
            // text shown as is.
            _view.SetTextDescription(_localizationManager.Get("Islands", desc));
        }
        
        private void OnBuild()
        {
            // Closing first restores the view and fires back before the crafting screen for "Boat"
            // opens.
            OnClose();
            _hudControls.OnCrafting("Boat");
        }
    }
}
