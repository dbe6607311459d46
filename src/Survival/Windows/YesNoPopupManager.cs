/*
 * Confirmation popup opened with a key and an action. The key selects the localized description
 * shown in the view, and the action runs when Yes is pressed, after which the popup fires back.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Survival.Views.UIView;
using Zenject;
using Acme.Localization.Controllers;

namespace Survival.Windows
{
    public class YesNoPopupManager : AbstractWindowManager, IOpen<KeyValuePair<string, Action>>, IPopUp
    {
        private readonly YesNoPopup _view;
        private readonly Acme.Gui.Signals.OnBack _onBack;
        private Action _onYes;
        private readonly LocalizationManager _localization;

        public YesNoPopupManager(YesNoPopup view, Acme.Gui.Signals.OnBack onBack,
            LocalizationManager localization) : base(view)
        {
            _view = view;
            _onBack = onBack;
            _localization = localization;
        }

        public override void Listen()
        {
            _view.Listen(OnYes, OnClose);
        }

        public override void Unlisten()
        {
            // Only the view's handlers are removed; base.Unlisten is not called.
            _view.Unlisten();
        }

        public void Open(KeyValuePair<string, Action> value)
        {
            _onYes = value.Value;

            // A key of "Exit" looks up "Popups.Exit.Description".
            string key = _localization.Get($"Popups.{value.Key}.Description");
            _view.Refresh(key);
        }

        private void OnClose()
        {
            _onBack.Fire();
        }

        private void OnYes()
        {
            // The caller's action runs before the popup closes; it throws if Open never supplied
            // one.
            _onYes.Invoke();
            _onBack.Fire();
        }
    }
}
