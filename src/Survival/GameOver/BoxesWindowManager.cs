/*
 * Runs the game-over reward boxes. On construction it loads the saved player, keeps a few tools
 * from the inventory, rolls one reward per configured box, creates the box views and reveals them
 * one by one. Boxes must be opened in order; each is free, paid for with an ad, or paid for with
 * dublons. Restart saves the rewards collected into the player's saved items and loads the game
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Abstractions;
using Acme.Helpers;
using Acme.Localization.Controllers;
using Containers.Models;
using DG.Tweening;
using LoadLevelManager;
using Other.UISupport;
using Save.Models;
using Survival.Controllers;
using Survival.Widgets.UI.Button;
using TMPro;
using Things.Models;
using UnityEngine;
using UnityEngine.UI;
using Statistics;
using Random = UnityEngine.Random;

namespace Survival.GameOver
{
    public partial class BoxesWindowManager : AbstractWindowManager
    {
        /// <summary>
        /// Video boxes fall back to Dublon when no ad can be shown, both when the boxes are built
        /// and after an ad fails.
        /// </summary>
        public enum BoxKind
        {
            Free,
            Video,
            Dublon
        }

        private readonly List<BoxView> _boxes;
        /// <summary>
        /// Box indices whose analytics event was already sent, so each box reports once at most.
        /// </summary>
        private readonly List<int> _analyticsEvent;
        private readonly LevelManager _levelManager;
        private readonly Items _db;
        private readonly BoxesWindowView _view;
        private readonly Settings _settings;
        private readonly BoxView _prefab;
        private readonly PaidAdvertise _advertise;
        private readonly BannerController _banner;
        private readonly IDataService _service;
        private readonly AnalyticsManager _analitics;
        private readonly StatisticsManager _statisticsManager;

        private PlayerJson _player;
        private Ingredient[] _ingredientsList;
        /// <summary>
        /// Index of the last opened box; -1 means none, so box 0 is the only one that can be opened
        /// first.
        /// </summary>
        private int _selected;

        /// <summary>
        /// Any reachability other than NotReachable counts as online.
        /// </summary>
        private static bool HasInternet => Application.internetReachability != NetworkReachability.NotReachable;

        public BoxesWindowManager(LevelManager levelManager,
            Items db,
            BoxesWindowView view,
            Settings settings,
            BoxView prefab,
            PaidAdvertise advertise,
            BannerController banner,
            IDataService service,
            AnalyticsManager analitics, StatisticsManager statisticsManager) : base(view)
        {
            _boxes = new List<BoxView>();
            _analyticsEvent = new List<int>();
            _levelManager = levelManager;
            _db = db;

            _view = view;
            _settings = settings;
            _prefab = prefab;
            _advertise = advertise;
            _banner = banner;
            _service = service;
            _analitics = analitics;
            _statisticsManager = statisticsManager;
            // Initialize runs in the constructor, so the saved player record and box views exist
            // before Listen is called.
            Initialize();
        }

        private void Initialize()
        {
            var index = 0;
            _selected = -1;
            _player = _service.GetObject<PlayerJson>("Player.Data");

            var cellsData = new CellsData();
            // Cells from all of the player's containers are merged into one pool for Free box
            // rewards.
            foreach (var container in _player.Containers)
            {
                cellsData.AddRange(container.C);
            }
            if (cellsData != null)
            {
                // Cells whose item id is empty are dropped, so only real items can be rolled from
                // inventory.
                cellsData.Cells = cellsData.Cells.Where(cell => cell.U != string.Empty).ToList();
                // SavedItems is rebuilt from scratch: a Hook and a WoodenHammer, one of each, are
                // kept when the inventory has them, and opened boxes add to this list.
                _player.SavedItems = new List<Ingredient>();
                if (cellsData.Cells.Any(f => f.U == "Hook"))
                {
                    _player.SavedItems.Add(new Ingredient
                    {
                        Thing = new ThingType("Hook"),
                        Amount = 1
                    });
                }

                if (cellsData.Cells.Any(f => f.U == "WoodenHammer"))
                {
                    _player.SavedItems.Add(new Ingredient
                    {
                        Thing = new ThingType("WoodenHammer"),
                        Amount = 1
                    });
                }
            }

            // One ingredient slot per configured box, filled in box order so the array index
            // matches the box view index.
            _ingredientsList = new Ingredient[_settings.Boxes.Length];
            foreach (var box in _settings.Boxes)
            {
                var boxView = _view.Create(_prefab);
                var ingredient = null as Ingredient;
                switch (box.Kind)
                {
                    case BoxKind.Free:
                        // A Free box rolls from the inventory only when it has more than one cell
                        // and at least one is not a Hook; otherwise it rolls from the configured
                        // ingredient list.
                        if (cellsData != null && cellsData.Cells.Count > 1 && cellsData.Cells.Any(cell => cell.U != "Hook"))
                        {
                            // The inventory roll removes the picked cell from the shared pool, so
                            // later Free boxes cannot draw the same cell.
                            ingredient = GetRandomItemInInventory(cellsData);
                        }
                        else
                        {
                            ingredient = GetRandomItem(new CellsData(_settings.Ingredients));
                        }

                        break;
                    case BoxKind.Video:
                    case BoxKind.Dublon:
                        var rewardCells = new CellsData(box.SetIngredients());
                        ingredient = GetRandomItem(rewardCells);
                        break;
                    default:
                        throw new Exception($"Does not exist box kind {box.Kind.ToString()}");
                }

                // The rolled item is resolved from the item database before its icon is used; the
                // view keeps the configured cost for the box.
                ingredient.Item = _db.Get(ingredient.Thing);
                _ingredientsList[index] = ingredient;
                boxView.Set(index, box.Kind, box.Cost, ingredient.Item.Icon, ingredient.Amount.ToString());
                if (box.Kind == BoxKind.Video)
                {
                    // Checked once at build time: with no connection or no loaded interstitial the
                    // box is handled as Dublon, still at its configured cost.
                    if (!HasInternet || !_advertise.IsLoaded(Advertise.Interstitial))
                    {
                        boxView.Kind = BoxKind.Dublon;
                    }
                }

                _boxes.Add(boxView);
                index++;
                boxView.gameObject.SetActive(false);
            }

            _view.SetButtons(_boxes, OnClick);
            // Boxes appear one after another at 1.0, 1.2, 1.4 seconds and so on; the third
            // DOVirtual argument makes the delay ignore time scale.
            var delay = 1f;
            foreach (var box in _boxes)
            {
                DOVirtual.DelayedCall(delay, () => { box.gameObject.SetActive(true); }, true);
                delay += 0.2f;
            }
        }

        /// <summary>
        /// Needs at least one non-Hook cell, or the retry loop never ends; the caller checks this
        /// before calling.
        /// </summary>
        private Ingredient GetRandomItemInInventory(CellsData cells)
        {
            var cell = null as CellData;
            var removeIndex = 0;
            int index;
            do
            {
                index = Random.Range(0, cells.Cells.Count);
                cell = cells.Cells[index];
                removeIndex = index;
            } while (cell.U == "Hook");

            // The picked cell is removed from the caller's pool.
            cells.Cells.RemoveAt(removeIndex);

            return new Ingredient
            {
                Thing = new ThingType(cell.U),
                Amount = cell.Q
            };
        }

        /// <summary>
        /// Same non-Hook roll as above but leaves the list unchanged, so a box's reward list can be
        /// reused; it needs at least one non-Hook entry.
        /// </summary>
        private Ingredient GetRandomItem(CellsData cells)
        {
            var cell = null as CellData;
            int index;
            do
            {
                index = Random.Range(0, cells.Cells.Count);
                cell = cells.Cells[index];
            } while (cell.U == "Hook");

            return new Ingredient
            {
                Thing = new ThingType(cell.U),
                Amount = cell.Q
            };
        }

        public override void Listen()
        {
            _view.Listen(OnRestart);
            _view.SetPlayerDublon(_player.Dublon);
            _view.SetDublonsVisible();
            foreach (var box in _boxes)
            {
                // Only the click is bound; no completion callback is passed to the boxes.
                box.Listen(OnClick, null);
            }
        }

        public override void Unlisten()
        {
            foreach (var box in _boxes)
            {
                box.Unlisten();
            }

            base.Unlisten();
        }

        private void OnClick(int index)
        {
            // Only the next box in order can be opened: with _selected at 1, clicking box 2 opens
            // it and clicking box 3 plays the locked animation.
            if (index == _selected + 1)
            {
                switch (_boxes[index].Kind)
                {
                    case BoxKind.Free:
                        OpenFreeBox(index);
                        break;
                    case BoxKind.Video:
                        OpenVideoBox(index);
                        break;
                    case BoxKind.Dublon:
                        OpenDublonBox(index);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The event is sent on the first valid click on a box even if opening then fails,
                // for example when dublons run short; later clicks on that box send nothing.
                if (_analyticsEvent.Contains(index) == false)
                {
                    var parameters = new Dictionary<string, object>
                    {
                        { "BoxType", _boxes[index].Kind.ToString() },
                        { "BoxPlace", index.ToString() }
                    };
                    _analitics.Event("GameOver.Boxes", parameters);
                    _analyticsEvent.Add(index);
                }
            }
            else
            {
                _boxes[index].Locked();
            }
        }

        private void OpenFreeBox(int index)
        {
            // The free box opens at once; the next box's button is shown with the next configured
            // box's cost.
            _selected = index;
            _boxes[index].Open();
            _view.RefreshButton(index, _settings.Boxes[index + 1].Cost);
            _player.SavedItems.Add(_ingredientsList[index]);
        }

        private void OpenDublonBox(int index)
        {
            // The box reference is checked through Unity's object test before the balance check.
            if (_boxes[index] && _player.Dublon >= _boxes[index].Cost)
            {
                _selected = index;
                _player.SavedItems.Add(_ingredientsList[_selected]);
                _player.Dublon -= _boxes[index].Cost;
                _view.SetPlayerDublon(_player.Dublon);
                _boxes[index].Open();

                // After the last box the arrow is hidden and the button shows a cost of 0, since
                // no box follows.
                if (index == _settings.Boxes.Length - 1)
                {
                    _view.HideArrow();
                    _view.RefreshButton(index, 0);
                }
                else
                {
                    _view.RefreshButton(index, _settings.Boxes[index + 1].Cost);
                }
            }
            else
            {
                // When the balance is too low, _selected stays unchanged, so the same box can be
                // tried again.
                _boxes[index].Locked();
                _view.ShakeButton(index);
            }
        }

        private void OpenVideoBox(int index)
        {
            // _selected moves forward before the ad finishes; a failure path moves it back through
            // CreateDublonButton.
            _selected = index;
            var box = _boxes[index];
            if (_advertise.IsLoaded(Advertise.Interstitial))
            {
                // The box is captured so its waiting animation can be stopped when the ad result
                // arrives.
                _advertise.Show(Advertise.Interstitial, x => { OnCompleteVideo(x, box, "vast"); });
            }
            else
            {
                CreateDublonButton();
            }
        }

        private void OnComplete()
        {
            _view.AddButton();
        }

        private void OnCompleteVideo(AdvertiseResult result, BoxView box, string advType)
        {
            box.IsLoading(false);
            // Any result other than Complete locks the box and turns it into a paid Dublon box.
            if (result != AdvertiseResult.Complete)
            {
                _boxes[_selected].Locked();
                CreateDublonButton();
                return;
            }

            if (_selected >= 0 && _selected < _boxes.Count)
            {
                _boxes[_selected].Open();
            }

            // The next box's button is refreshed only when a next box exists.
            if (_selected >= 0 && _selected < _boxes.Count - 1)
            {
                _view.RefreshButton(_selected, _settings.Boxes[_selected + 1].Cost);
            }

            if (_selected >= 0 && _selected < _boxes.Count)
            {
                _player.SavedItems.Add(_ingredientsList[_selected]);
            }

            _analitics.Event($"ad.impression.{advType}", new Dictionary<string, object> { { "placement", "death" } });
        }

        private void CreateDublonButton()
        {
            // The box becomes a Dublon box at its configured cost, and _selected steps back one so
            // this same box stays the next one to open: set to 2 for the ad, it returns to 1.
            _boxes[_selected].Kind = BoxKind.Dublon;
            _boxes[_selected].Cost = _settings.Boxes[_selected].Cost;
            _view.CreateDublonButton(_selected, _boxes[_selected].Cost);
            _selected--;
        }

        private void OnRestart()
        {
            // Rewards are saved before listeners are removed and the banner hidden; the scene
            // loads only after the hide finishes.
            SaveIngredients();
            Unlisten();
            _banner.Hide();
            Hide(GoTo);
        }

        private void GoTo()
        {
            _levelManager.LoadScene("Game");
        }

        private void SaveIngredients()
        {
            // The conversions counter is read before the saved data is deleted and written back
            // afterwards, so it carries over unchanged.
            var conversions = _service.GetInt("conversions", 0);
            if (_player.RespawnType == RespawnType.NewGame)
            {
                // A new game clears the saved player and builder data; the player record with its
                // saved items is written back below.
                _service.Delete("Player.Data");
                _service.Delete("Builder.Data");
            }

            _service.SetInt("conversions", conversions);

            // The newbie bonus is added only when the "shark.destroyBuild" statistic is exactly 4.
            if (_statisticsManager.Get("shark.destroyBuild") == 4)
            {
                foreach (var ingredient in _settings.NewbieBonusIngredients)
                {
                    _player.SavedItems.Add(ingredient);
                }
            }

            _service.SetObject("Player.Data", _player);
            _service.Save();
        }

        [Serializable]
        public partial class Settings
        {
            public Box[] Boxes;
            public Ingredient[] Ingredients;
            public Ingredient[] NewbieBonusIngredients;
        }

        [Serializable]
        public partial class Box
        {
            public BoxKind Kind;
            public int Cost;
            public Reward[] Rewards;

            /// <summary>
            /// Rolls a fresh amount for each reward on every call; Unity's integer Random.Range
            /// excludes the maximum, so min 2 and max 5 gives 2, 3 or 4.
            /// </summary>
            public Ingredient[] SetIngredients()
            {
                var rewards = new Ingredient[Rewards.Length];
                for (var i = 0; i < rewards.Length; i++)
                {
                    rewards[i] = new Ingredient
                    {
                        Thing = Rewards[i].Ingredient,
                        Amount = Random.Range(Rewards[i].minValue, Rewards[i].maxValue)
                    };
                }

                return rewards;
            }

            [Serializable]
            public partial class Reward
            {
                public ThingType Ingredient;
                public int minValue;
                public int maxValue;
            }
        }
    }
}
