/*
 * Axe activity. When an axe is the selected item, it draws the axe in the arms, loads its range
 * and damage, and on use plays the swing. Hit uses the _isCheck flag and the collider left by the
 * last Check call. It either damages that enemy or counts hits on the building piece in front and
 * demolishes the piece on the third consecutive hit, refunding half of each recipe ingredient.
 * Demolition progress is kept across calls in _buildUid and _hitCount.
 */
using System;
using System.Linq;
using Construct;
using Setting.Models;
using Acme.Utils;
using Containers.Controllers;
using DamageSystem;
using Statistics.Models;
using Statistics.Signals;
using Survival;
using Survival.Activities;
using Survival.Models;
using Survival.Signals;
using Survival.Windows;
using Survival.Ux;
using Survival.Weapon.Models;
using Things.Enums;
using Things.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Construct.Model;
using Other;

namespace Survival.Activities
{
    public partial class Axe : Weapon, IActivity
    {
        private readonly ArmsData _armsData;
        private readonly ResourcesManager _resourcesManager;
        private readonly Builder _building;
        private readonly Things.Models.Items _itemsDB;
        private readonly AddItem _addItem;
        private readonly StatisticsInc _statisticsInc;

        /// <summary>
        /// Uid of the building piece being chopped, together with the hits counted on it after the
        /// first; a hit on another piece restarts the count.
        /// </summary>
        private string _buildUid;
        private int _hitCount;

        public Axe(StackContainer container, Arms arms, ArmsData armsData, ResourcesManager resourcesManager,
                   Builder building, Things.Models.Items itemsDB, AudioPlayer audioPlayer, StatisticsInc statisticsInc,
                   WeaponModels weaponsDB, DamageManager damageManager, GameSettings settings, AddItem addItem) : base(armsData, audioPlayer)
        {
            _container = container;
            _arms = arms;
            _armsData = armsData;
            _resourcesManager = resourcesManager;
            _building = building;
            _itemsDB = itemsDB;
            _addItem = addItem;
            _damageManager = damageManager;
            _statisticsInc = statisticsInc;
            _settings = settings;
            
            // Building hits look for default, foundation and station objects, while Check only
            // looks for enemies and default geometry.
            _layerMask = LayerMask.GetMask("Default", "Foundation", "Station");
        }

        public string Icon { get { return "function_icon_04"; } }

        public int Priority { get { return 601; } }

        public bool IsActual(ScreenState state)
        {
            // Leaving the static screen state drops the selection, and in either case no axe
            // action is offered.
            if (state != ScreenState.Static)
            {
                if (_selected == null) { return false; }
                _selected = null;
                return false;
            }

            _selected = _container.Selected();
            var isAxe = (_selected != null) && (_selected.Thing != null) && (_selected.Thing.Use == ThingUse.Axe);

            if (isAxe)
            {
                _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
                // Stats are reloaded every time an axe is found selected, so switching between
                // axes updates range and damage.
                _model = GetWeapon(_selected.Thing.Uid.Uid);
                _range = _model.Range;
                _damageMin = _model.MinDamage;
                _damageMax = _model.MaxDamage;
            }

            return isAxe;
        }

        public void Act()
        {

            // Hit is handed to the arms as the callback for this swing.
            _arms.Use(_selected.Thing.Use, Hit);
            PlayRandomInAudio();
        }

        public bool Check()
        {
            // The ray goes through the centre of the screen.
            var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));

            if (Physics.Raycast(ray, out RaycastHit hit, _range, LayerMask.GetMask("Enemy", "Default")))
            {
                _coll = hit.collider;

                if (_coll != null && _coll.CompareTag("Enemy"))
                {
                    _isCheck = true;
                    return true;

                }
            }
            _isCheck = false;
            return false;
        }


        public void Hit()
        {
            // An enemy seen by the last Check takes random damage between the model's minimum and
            // maximum, and nothing is demolished on that swing.
            if (_isCheck)
            {
                var dmg = UnityEngine.Random.Range(_damageMin, _damageMax);
                _damageManager.DoDamage(_coll.gameObject, dmg);
                PlayRandomActionAudio();
                _settings.HandleVibration();
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));

            // Reach for buildings is twice the weapon range, and trigger colliders are ignored.
            if (Physics.Raycast(ray, out RaycastHit hit, _range * 2, _layerMask, QueryTriggerInteraction.Ignore))
            {
                var collider = hit.collider;
                if (collider != null)
                {
                    Transform buildFoundation = GetParentObject(hit.transform);
                    if (buildFoundation == null)
                        return;
                    var foundationInstance = buildFoundation.GetComponent<ConstructionInstance>();
                    if (foundationInstance == null)
                        return;

                    // Trace on one piece: the first hit stores its uid with a count of 0, the
                    // second hit raises the count to 1, and the third raises it to 2, which
                    // demolishes the piece. Hitting another piece in between restarts the count at
                    // 0 for that piece.
                    if (_buildUid == foundationInstance.Uid && _hitCount < 2)
                        _hitCount++;

                    if (_buildUid == foundationInstance.Uid && _hitCount >= 2)
                    {
                        var recipe = _itemsDB.GetRecipe(foundationInstance.Element);
                        // Refunds happen only if the builder reports the piece removed and a
                        // recipe exists; the count is reset either way.
                        if (_building.RemoveObject(foundationInstance.Uid) && recipe != null)
                        {
                            var items = recipe.Ingredients.Where(i => !string.IsNullOrEmpty(i.Thing.Uid));

                            foreach (var item in items)
                            {
                                // Rounds half up: an amount of 5 gives 3, and an amount of 1 gives
                                // 1.
                                int half = Mathf.CeilToInt(item.Amount / 2f);
                                _addItem.Fire(item.Thing.Uid, half);
                            }
                        }

                        DropCount(string.Empty);
                    }
                    else if (_buildUid != foundationInstance.Uid)
                    {
                        DropCount(foundationInstance.Uid);
                    }
                   
                }
            }
        }

        private void DropCount(string uid)
        {
            _buildUid = uid;
            _hitCount = 0;
        }

        private Transform GetParentObject(Transform child)
        {
            // When the direct parent is tagged BuildFoundation, the child itself is returned.
            // Otherwise the walk starts at the child and climbs until it meets a tagged transform,
            // returning null if it reaches the root without finding one.
            if (child == null || child.parent == null) { return null; }
           
            if (!child.parent.CompareTag("BuildFoundation"))
            {
                var parent = child;

                while (!parent.CompareTag("BuildFoundation"))
                {
                    parent = parent.parent;

                    if (parent == null) { return null; }
                }

                return parent;
            }

            return child;
        }
    }
}
