/*
 * Spear activity. While a spear is selected, it is drawn in the arms, its audio, range and damage
 * are loaded, and a statistic is counted. Using it plays the swing and, if the last Check saw an
 * enemy within range, deals random damage. Unlike the axe, it has no effect on buildings.
 */
using Setting.Models;
using DamageSystem;
using Other;
using Statistics.Models;
using Statistics.Signals;
using Survival.Models;
using Survival.Weapon.Models;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace Survival.Activities
{
    public partial class Spear : Weapon, IActivity
    {
        private readonly StatisticsAdd _statisticsAdd;

        public Spear(Containers.Controllers.StackContainer container, Arms arms, ArmsData armsData,
            AudioPlayer audioPlayer, GameSettings settings, DamageManager damageManager, StatisticsAdd statisticsAdd) : base(armsData, audioPlayer)
        {
            _container = container;
            _arms = arms;
            _settings = settings;
            _statisticsAdd = statisticsAdd;
            _damageManager = damageManager;
            _layerMask = LayerMask.GetMask("Enemy", "Default");
        }

        public string Icon { get { return "function_icon_04"; } }

        /// <summary>
        /// One lower than the axe's 601.
        /// </summary>
        public int Priority { get { return 600; } }

        public bool IsActual(ScreenState state)
        {
            // Outside the static screen state the selection is dropped and the spear is not
            // offered.
            if (state != ScreenState.Static)
            {
                if (_selected == null) { return false; }
                _selected = null;
                return false;
            }

            _selected = _container.Selected();
            var isSpear = (_selected != null) && (_selected.Thing != null) && (_selected.Thing.Use == Things.Enums.ThingUse.Spear);

            if (isSpear)
            {
                _arms.Draw(_selected.Thing.Uid, _selected.Thing.Use);
                // Unlike the axe, the spear loads weapon-specific audio before loading its stats.
                UpdateAudioData(_selected.Thing.Uid.Uid);
                _model = GetWeapon(_selected.Thing.Uid.Uid);
                _range = _model.Range;
                _damageMin = _model.MinDamage;
                _damageMax = _model.MaxDamage;
                // Adds one to this statistic on every call that finds a spear selected, not just
                // the first.
                _statisticsAdd.Fire("player.get.spear", 1d);
            }

            return isSpear;
        }

        public void Act()
        {

            _arms.Use(_selected.Thing.Use, Hit);
            PlayRandomInAudio();
        }
        public bool Check()
        {
            var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));

            // Only colliders tagged Enemy count; a hit on default geometry still stops the ray and
            // leaves _isCheck false.
            if (Physics.Raycast(ray, out RaycastHit hit, _range, _layerMask))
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

        private void Hit()
        {
            // A swing without an enemy at the last Check does nothing beyond the swing audio
            // played in Act.
            if (_isCheck)
            {
                var dmg = Random.Range(_damageMin, _damageMax);
                _damageManager.DoDamage(_coll.gameObject, dmg);
                PlayRandomActionAudio();
                _settings.HandleVibration();
            }
        }
    }
}
