/*
 * Runs the crafting panel for whichever station StationManager marks as current, and moves items
 * between that station's input and output storages and the player's stack container. Attach
 * captures the current station, and Listen, Unlisten and the filters all work on that captured
 * instance, so Attach must run first. The put and click filters make the output storage read-only
 * and let the input storage take only items that fit the selected recipe. Step is the timed loop:
 * at most about once a second it advances the station using the wall clock plus any time earned by
 * watching an ad, then redraws progress and the collect button. Finished ads add the station's
 * remaining estimate to a per-station boost, which later Steps add to the clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Interfaces;
using Acme.Localization.Controllers;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Controllers;
using Containers;
using Containers.Controllers;
using Containers.Models;
using Quests;
using Quests.Signals;
using Spreadsheets.Stepables;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Widgets;
using Things.Models;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Survival.Windows.Panels
{
    public partial class ManufactureManager : IBackpack, IStepable, IPanel
    {
        /// <summary>
        /// Boost seconds per station Uid. Step adds them to the clock passed to the station's
        /// Refresh. Each finished ad adds the station's remaining estimate to its entry, so two ads
        /// with 120 and then 30 seconds left give 150.
        /// </summary>
        private readonly Dictionary<string, long> _boostTimeDictionary;
        private readonly UIManufacturePanel _view;
        private readonly SelectionManager _selection;
        private readonly PaidAdvertise _advertise;
        private readonly StationManager _stations;
        private readonly StackContainer _container;
        private readonly LocalizationManager _localization;
        private readonly UIDragItem _dragItem;
        private readonly AnalyticsManager _analytics;
        private readonly Transitions _transitions;
        private readonly StatisticsInc _statisticsInc;
        private readonly TutorialManager _tutorialManager;
        private readonly BonfireTutorial _bonfireTutorial;
        private readonly BonfireTutorial _onBonfireTutorial;

        /// <summary>
        /// The station captured on Attach, which every storage operation in this panel uses until
        /// the next Attach.
        /// </summary>
        private StationInstance _instance;
        private bool _isBonfireTutorial;
        /// <summary>
        /// The last output state seen by Refresh, so the collect button and the tutorial signal
        /// react only when that state changes.
        /// </summary>
        private StationInstance.StoragesStateEnum _outputStorageState;
        /// <summary>
        /// The realtimeSinceStartup value at the last station refresh. It starts at 0, so the first
        /// Step after more than a second of runtime refreshes at once.
        /// </summary>
        private float _lastTime;
        /// <summary>
        /// Wall-clock seconds since 1601, taken from file time. ToFileTimeUtc counts 100 ns ticks,
        /// and dividing by TicksPerSecond (10,000,000) turns them into seconds.
        /// </summary>
        private long _seconds;

        public ManufactureManager(UIManufacturePanel view, SelectionManager selection, PaidAdvertise advertise,
            StationManager stations, StackContainer container, LocalizationManager localization, UIDragItem dragItem,
            AnalyticsManager analytics,
            Transitions transitions, StatisticsInc statisticsInc
            , BonfireTutorial bonfireTutorial
            , BonfireTutorial onBonfireTutorial, TutorialManager tutorialManager)
        {
            _boostTimeDictionary = new Dictionary<string, long>();
            _view = view;
            _selection = selection;
            _advertise = advertise;
            _stations = stations;
            _container = container;
            _localization = localization;
            _dragItem = dragItem;
            _analytics = analytics;
            _transitions = transitions;
            _statisticsInc = statisticsInc;
            _tutorialManager = tutorialManager;
            _bonfireTutorial = bonfireTutorial;
            _onBonfireTutorial = onBonfireTutorial;
        }

        public string Uid
        {
            get { return "Manufacture"; }
        }

        public StationInstance Instance
        {
            get { return _instance; }
        }

        private static bool HasInternet
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
            // The station is captured here and not in Listen, so Listen and Unlisten depend on
            // Attach having run.
            _instance = _stations.Current;
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            // The bonfire handler is added only when the signal has no listeners at all, which
            // keeps repeated Listen calls from stacking it.
            if (_onBonfireTutorial.NumListeners == 0)
            {
                _onBonfireTutorial.Listen(OnBonfireTutorial);
            }
            _selection.PutFilter(PutFilter);
            _selection.Filter(FilterClick);
            _selection.Listen(Refresh);
            // Input and output are registered separately, so the selection manager sees both
            // storages while the filters decide which moves are allowed.
            _selection.Register(_instance.StorageInput);
            _selection.Register(_instance.StorageOutput);

            string localizedText = _localization.Get("Station." + Uid, _instance.Name);

            _view.Listen(localizedText, _container.Storage, _instance.Recipes, OnRecipes, OnSpeedUp, OnCollect,
                OnRecieptSelect, _dragItem);
            _view.ContainerListen(OnClick, OnDrag, _instance.StorageInput);
            // The output container gets no click or drag callbacks, so its cells raise no
            // callbacks into this class.
            _view.ContainerListen(null, null, _instance.StorageOutput);

            _container.Listen(_view.Refresh);
            _selection.Refresh();

            // Storage state is computed before the handler is attached and before StoragesState is
            // read below, so the panel opens on current data. Empty storages open the recipe list,
            // and otherwise the craft window opens on the active recipe.
            _instance.IsEmptyStorages(_instance.StorageInput, _instance.StorageOutput);
            _instance.OnStoregesState += InstanceOnOnStoregesState;

            if (_instance.StoragesState == StationInstance.StoragesStateEnum.Empty)
            {
                _view.OpenRecipiesPanel();
            }
            else
            {
                _view.OpenCraftWindow(_instance.Manufacture.Recipe);
            }

            Refresh();
        }

        public void Unlisten()
        {
            if (_onBonfireTutorial.NumListeners > 0)
            {
                _onBonfireTutorial.Unlisten(OnBonfireTutorial);
            }
            _selection.PutUnfilter(PutFilter);
            _selection.Unfilter(FilterClick);
            _selection.Unlisten(Refresh);
            _selection.Unregister(_instance.StorageInput);
            _selection.Unregister(_instance.StorageOutput);
            _view.ContainerUnlisten(_instance.StorageInput);
            _view.ContainerUnlisten(_instance.StorageOutput);
            _view.Unlisten();
            _container.Unlisten(_view.Refresh);
            // Unsubscribes from the same captured instance Listen subscribed to, so _instance must
            // not change between the two calls.
            _instance.OnStoregesState -= InstanceOnOnStoregesState;
        }

        private void OnBonfireTutorial(bool cond)
        {
            _isBonfireTutorial = cond;
        }

        private void InstanceOnOnStoregesState(StationInstance.StoragesStateEnum storagesStateEnum)
        {
            if (storagesStateEnum == StationInstance.StoragesStateEnum.Empty)
            {
                _view.ShowRecipiesButton();
            }
        }

        /// <summary>
        /// Before switching recipe, every filled input stack goes back to the stack container and
        /// its cell is reset. No space check is made here, unlike DropInputContainer.
        /// </summary>
        private void OnRecieptSelect(int index)
        {
            foreach (var cell in _instance.StorageInput.Cells)
            {
                if (cell.Thing == null)
                {
                    continue;
                }

                _container.Put(cell.Thing.Uid, cell.Quantity);
                cell.Reset();
            }

            _instance.SetRecipe(index);
            _view.OpenCraftWindow(_instance.Recipes[index]);

            if (_instance.StoragesState == StationInstance.StoragesStateEnum.Empty)
            {
                _view.ShowRecipiesButton();
            }
        }

        /// <summary>
        /// Put filter: nothing may be put into the output storage. An empty input cell accepts, and
        /// a filled one accepts only when a recipe is set. The input storage's selected cell must
        /// also hold the same thing Uid, and the combined quantity must not pass StackSize. For
        /// example, with StackSize 20 and 15 already selected, adding 6 gives 21 and is refused.
        /// Other storages accept.
        /// </summary>
        private bool PutFilter(Cell cell, int index, CellContainer storage)
        {
            if (_instance != null && _instance.StorageOutput != null)
            {
                // Don't put resources in output stogage
                if (storage != null && storage.Storage == _instance.StorageOutput)
                {
                    return false;
                }

                // The input storage is matched by Uid here, while the output storage above is
                // matched by reference.
                if (storage != null && storage.Storage.Uid == _instance.StorageInput.Uid)
                {
                    if (cell == null || cell.Thing == null)
                    {
                        return true;
                    }

                    if (_instance.Manufacture.Recipe == null)
                    {
                        return false;
                    }

                    var storageCell = storage.Storage.Selected;

                    if (storageCell == null || storageCell.Thing == null || storageCell.Thing.Uid.Uid != cell.Thing.Uid.Uid)
                    {
                        return false;
                    }

                    if (cell.Thing != null && cell.Quantity + storageCell.Quantity > storageCell.Thing.StackSize)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Click filter: the output storage refuses every click. In the input storage a filled cell
        /// needs a set recipe, and the cell's thing must match the ingredient at the same index of
        /// the recipe's Consume list. If slot 0 wants Wood, Stone is refused there. The target
        /// cell's current quantity plus the incoming quantity must also stay within StackSize.
        /// </summary>
        private bool FilterClick(Cell cell, int index, CellContainer storage)
        {
            if (_instance != null && _instance.StorageOutput != null && storage != null)
            {
                // Don't put resources in output stogage
                if (storage.Storage.Uid == _instance.StorageOutput.Uid)
                {
                    return false;
                }

                if (storage.Storage.Uid == _instance.StorageInput.Uid)
                {
                    if (cell == null || cell.Thing == null)
                    {
                        return true;
                    }

                    if (_instance.Manufacture.Recipe == null)
                    {
                        return false;
                    }

                    // The recipe's Consume list is indexed by the input cell index, so ingredient
                    // slots and input cells line up position by position.
                    Ingredient ingredient = _instance.Manufacture.Recipe.Consume[index];
                    Cell targetCell = storage.Storage.Cells[index];

                    if (ingredient.Thing.Uid != cell.Thing.Uid.Uid)
                    {
                        return false;
                    }

                    if (targetCell.Thing != null && targetCell.Quantity + cell.Quantity > cell.Thing.StackSize)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Moves each output stack that fits into the stack container. Stacks that do not fit stay
        /// in their cells and the loop goes on. Then it redraws, fires the output storage and
        /// counts the collect. During tutorial step 4 it also fires the bonfire signal with false.
        /// </summary>
        public void OnCollect()
        {
            foreach (Cell cell in _instance.StorageOutput.Cells)
            {
                if (cell.Thing == null)
                {
                    continue;
                }

                if (!_container.IsEnoughSpace(cell.Thing.Uid, cell.Quantity))
                {
                    continue;
                }

                _container.Put(cell.Thing.Uid, cell.Quantity);
                cell.Reset();
            }

            _selection.Refresh();
            _instance.StorageOutput.Fire();
            _statisticsInc.Fire("interface.backpack.collectall");
            if (_tutorialManager.CurrentTutorial() == 4)
            {
                _bonfireTutorial.Fire(false);
            }
        }

        /// <summary>
        /// Going back to the recipe list is refused while any output cell is filled. Otherwise
        /// input items are returned first, and a full container raises the FullInventory alert and
        /// keeps the craft window open.
        /// </summary>
        private void OnRecipes()
        {
            if (!IsCooking())
            {
                if (DropInputContainer())
                {
                    _view.OpenRecipiesPanel();
                }
                else
                {
                    Debug.Log("Inventory is full");
                    _transitions.Alert.Fire("FullInventory");
                }

                _selection.Refresh();
            }
            else
            {
                Debug.Log("Now coooking");
                _transitions.Alert.Fire("IsCooking");
            }
        }

        /// <summary>
        /// Returns input stacks one by one and stops at the first that does not fit, returning
        /// false. Stacks moved before that point stay in the container. An input with no filled
        /// cells returns true.
        /// </summary>
        private bool DropInputContainer()
        {
            foreach (Cell cell in _instance.StorageInput.Cells)
            {
                if (cell.Thing == null)
                {
                    continue;
                }

                if (!_container.IsEnoughSpace(cell.Thing.Uid, cell.Quantity))
                {
                    return false;
                }

                _container.Put(cell.Thing.Uid, cell.Quantity);
                cell.Reset();
            }

            return true;
        }

        private bool IsCooking()
        {
            // Any filled output cell counts as cooking, including finished goods not yet
            // collected.
            return _instance.StorageOutput.Cells.Any(f => f.Thing != null);
        }

        private void RefreshInput()
        {
            _view.Refresh(_instance.StorageInput);
        }

        private void RefreshOutput()
        {
            _view.Refresh(_instance.StorageOutput);
        }

        /// <summary>
        /// Both storages are redrawn on every call, but the collect button changes only when the
        /// output state differs from the last one seen. During tutorial 4 at the Campfire, the
        /// output turning FilledOut fires the bonfire signal with true.
        /// </summary>
        private void Refresh()
        {
            _view.Refresh(_instance.StorageInput);
            _view.Refresh(_instance.StorageOutput);
            var outputEmptyState = _instance.IsEmptyStorages(_instance.StorageOutput);
            if (_outputStorageState != outputEmptyState)
            {
                var isFilledOutState = outputEmptyState == StationInstance.StoragesStateEnum.FilledOut;
                _view.SetActiveCollect(isFilledOutState);
                _outputStorageState = outputEmptyState;
                if (_tutorialManager.CurrentTutorial() == 4 && _instance.Name == "Campfire")
                {
                    if (isFilledOutState)
                    {
                        _bonfireTutorial.Fire(true);
                    }
                }
            }
        }

        public bool IsPaused
        {
            // Paused whenever the view's GameObject is inactive in the hierarchy.
            get { return !(_view.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Does nothing while the recipe window is open. Otherwise it updates the speed-up button
        /// on every call and advances the station only after more than one real second. It then
        /// adds this station's boost to wall-clock seconds, so a 60-second boost makes Refresh see
        /// a time one minute ahead.
        /// </summary>
        public void Step()
        {
            if (_view == null || _view.RecipieWindowOpen)
            {
                return;
            }

            // Speed-up is offered only when the recipe is actual, the ad is loaded, and the
            // tutorial index is 5 or more. The second argument is true when there is no network.
            _view.ShowButtonSpeedUp(_stations.Current.Manufacture.RecipeIsActual()
                                    && _advertise.IsLoaded(Advertise.Vast)
                                    && _tutorialManager.CurrentTutorial() >= 5,
                !HasInternet);

            if (!(Time.realtimeSinceStartup - _lastTime > 1f))
            {
                return;
            }

            // The cast truncates, so 2.7 seconds becomes 2.
            int seconds = (int) (Time.realtimeSinceStartup - _lastTime);

            if (seconds > 0)
            {
                _seconds = DateTime.UtcNow.ToFileTimeUtc() / TimeSpan.TicksPerSecond;

                long boostTime;
                _boostTimeDictionary.TryGetValue(_stations.Current.Uid, out boostTime);
                _stations.Current.Refresh(_seconds + boostTime);

                _lastTime = Time.realtimeSinceStartup;
            }

            StationRecipe recipe = _stations.Current.Manufacture.Recipe;
            if (recipe != null && recipe.Result != null && recipe.Result.Length > 0
                && recipe.Result[0].Thing.Uid == "FishFried")
            {
                // The FishFried duration is rewritten on every Step: 3 seconds before tutorial
                // step 5, and 180 from then on.
                _stations.Current.Manufacture.Recipe.Duration = _tutorialManager.CurrentTutorial() >= 5 ? 180 : 3;
            }

            int duration = _stations.Current.Manufacture.Recipe.Duration;
            long estimated = _stations.Current.Manufacture.Estimaged;
            // Progress is the remaining estimate over the duration, so 45 left of 180 gives 0.25.
            _view.Set(estimated, estimated / (float) duration);

            Refresh();
        }

        private void OnClick(int index, IStorage storage)
        {
            _selection.OnClick(index, storage);
        }

        private void OnDrag(int index, IStorage storage)
        {
            if (_selection.OnDrag(index, storage))
            {
                // Only an accepted drag is counted, and the statistics key is built from the
                // station name and the Uid of the thing at index after the drag.
                _statisticsInc.Fire(_instance.Name + ".Input." + storage.Cells[index].Thing.Uid.Uid);
            }
        }

        private void OnSpeedUp()
        {
            if (!_stations.Current.Manufacture.RecipeIsActual())
            {
                return;
            }

            Debug.Log("Видосик показываем");
            Debug.Log("волшебный видосик");
            // Nothing is shown when the recipe is not actual. The completion callback only credits
            // a boost for a Finished result.
            _advertise.Show(Advertise.Vast, OnCompleteVideo);
        }

        private void OnCompleteVideo(AdvertiseResult advertiseResult)
        {
            if (advertiseResult != AdvertiseResult.Finished)
            {
                return;
            }

            OnComplete(advertiseResult, Advertise.Vast);
        }

        private void OnComplete(AdvertiseResult result, Advertise advertise)
        {
            // Adds the station's remaining estimate to its boost entry, or creates the entry, so
            // the next Step refresh treats that time as passed. Two analytics events follow: a
            // boost event named after the captured instance, and an ad impression tagged with the
            // current station's name.
            long estimaged = _stations.Current.Manufacture.Estimaged;

            long time;
            if (_boostTimeDictionary.TryGetValue(_stations.Current.Uid, out time))
            {
                time += estimaged;
                _boostTimeDictionary[_stations.Current.Uid] = time;
            }
            else
            {
                _boostTimeDictionary.Add(_stations.Current.Uid, estimaged);
            }

            Dictionary<string, object> parameters = new Dictionary<string, object> {{"name", _instance.Name}};
            _analytics.Event("station.boost", parameters);
            if (_stations.Current != null)
                _analytics.Event(
                    "ad.impression." + (advertise == Advertise.Vast ? "vast" : "interstitial"),

                    new Dictionary<string, object>
                    {
                        {"craft", _stations.Current.Name},
                    }
                );
        }

        public partial class Transitions
        {
            /// <summary>
            /// Opens the alert popup with a string key such as FullInventory or IsCooking.
            /// </summary>
            public readonly Acme.Gui.Signals.OpenSignal<AlertPopupManager, string> Alert;

            public Transitions(WindowsController window)
            {
                Alert = window.Window<AlertPopupManager, string>();
            }
        }
    }
}
