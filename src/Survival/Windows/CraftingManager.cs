/*
 * The crafting window manager attaches the recipes and info panels to the view and pauses the game
 * while the window is open. On close it logs how long the window was open, fires the back signal
 * and shows an interstitial. Open focuses the recipes panel on a given recipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Statistics.Signals;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Installers;
using Other;
using Survival.Helpers;
using Survival.Interfaces;
using Survival.Views;
using DateTime = System.DateTime;

namespace Survival.Windows
{
    public class CraftingManager : AbstractWindowManager, IOpen<string>
    {
        private readonly UICraftingView _view;
        private readonly OnBack _onBack;
        private readonly List<ICrafting> _panels;
        private readonly Pause _onPause;
        private readonly AnalyticsManager _analitics;
        private readonly ICrafting _recipes, _info;
        private readonly StatisticsInc _statisticsInc;
        private readonly InterstitialController _interstitialController;
        private DateTime _openTime;
        public CraftingManager(UICraftingView view,
            OnBack onBack, List<ICrafting> panels,  Pause onPause,
            AnalyticsManager analitics, StatisticsInc statisticsInc, InterstitialController interstitialController)
            : base(view)
        {
            // _panels must be set before the two Find calls, which read it.
            _panels = panels;
            _onPause = onPause;
            _analitics = analitics;
            _recipes = Find("Recipes");
            _info = Find("CraftInfo");
            _view = view;
            _onBack = onBack;
            _statisticsInc = statisticsInc;
            _interstitialController = interstitialController;
        }
        public override void Listen()
        {
           // Panels are attached before they start listening; Unlisten detaches them and lifts the
           // pause that Listen set.
           _view.AttachRecipes(_recipes);
           _view.AttachInfo(_info);
           _view.Listen(Close);
           _info.Listen();
           _recipes.Listen();
           _onPause.Fire(true);
           // The open time is recorded here and read in Close to compute the duration.
           _openTime = DateTime.Now;
        }
        
        public override void Unlisten()
        {
            _view.DetachPanel(_info);
            _view.DetachPanel(_recipes);
            _view.Unlisten();
            _recipes.Unlisten();
            _info.Unlisten();
            _onPause.Fire(false);
        }
        
        private void Close()
        {
            // Seconds since Listen, such as 42.7, go through TimeManager.RoundTime and are sent as
            // the Time parameter.
            string time = TimeManager.RoundTime((DateTime.Now - _openTime).TotalSeconds);
            var parameters = new Dictionary<string, object>()
            {
                {"Time", time},
            };
            _analitics.Event("window.look.craft", parameters);
            _statisticsInc.Fire("interface.craft.exit");
            // The back signal fires before the interstitial is requested.
            _onBack.Fire();
            _interstitialController.Show();
        }
        
        private ICrafting Find(string search)
        {
            // Single throws if no panel, or more than one, has the searched Uid.
            return _panels.Single(x => x.Uid == search);
        }

        /// <summary>
        /// The recipes panel must be a RecipesManager; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public void Open(string value)
        {
            ((Panels.RecipesManager) _recipes).FocusOnRecipie(value);
        }
    }
}
