/*
 * Controls the shark through numbered actions: pause, surfacing near an object, attacking on the
 * surface, removing the nearest construction, approaching and attacking the player, death, and a
 * floating drop. Health regenerates whenever the pause, surfacing or approach action starts.
 * Damage that leaves health at 80 percent or less during the surface attack makes the shark break
 * off. While the player counts as new (a tutorial below stage 3), the attack timer is not started;
 * instead the current action is reported Done once the player.get.spear statistic arrives in the
 * Game scene. On death, the shark asks EnemySpawingManager to bring a new shark later.
 */
using System.Collections.Generic;
using Construct.Model;
using DefaultNamespace.Survival.Ai.Enemy;
using Quests;
using Statistics;
using Statistics.Models;
using Survival.Ai.Raft;
using Survival.Controllers;
using Survival.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using EventMessage = Survival.Signals.EventMessage;

namespace DefaultNamespace.Survival.Ai.EnemyShark
{
    public class ManagerEnemyShark : Enemy.BaseEnemyManager
    {
        [Inject] private Statistics.Signals.StatisticEvent _statisticEvent;
        [Inject] private Statistics.Signals.StatisticsInc _statisticsInc;
        [Inject] private StatisticsManager _statistics;
        [Inject] private EventMessage _eventMessage;
        [Inject] private Builder _builder;
        [Inject] private PlayerManager _playerManager;
        [Inject] private TutorialManager _tutorialManager;
        [Inject] private global::Survival.Ai.EnemySpawingManager _enemySpawingManager;
        /// <summary>
        /// Statistic key listened to only while _newPlayer is true.
        /// </summary>
        private const string _eventName = "player.get.spear";
        /// <summary>
        /// Time to healing health from shark
        /// </summary>
        private const float TIME_TO_RESTORE_HEALTH = 5f;
        /// <summary>
        /// Health captured when regeneration starts, so every partial heal uses the same slice.
        /// </summary>
        private float _fixedHP;
        /// <summary>
        /// Set on the first ActionStart and cleared when the spear statistic arrives; it selects
        /// the idle mode and tells OnDie whether listeners need removing.
        /// </summary>
        private bool _newPlayer;

        /// <summary>
        /// Checking hp so he goes away, if zombie hasn't boat destroyed
        /// </summary>
        /// <param name="damage"></param>
        public override void DoDamage(float damage)
        {
            base.DoDamage(damage);
            // The retreat happens only in marker 2 and only while alive. For example, with MaxHP
            // 100, a hit leaving 80 or less but above 0 breaks off, while a hit to 0 does not.
            // Heals are also passed through DoDamage as negative values, so this check runs on
            // heals too.
            if (_currentHp > 0f && _currentHp <= _model.MaxHP * 0.8 && _markerForSequence == 2)
            {
                _attack.Stop();
                _enemyDestroy.Fire(this);
                _actionDone.Fire(GetUid, TypeEndAction.Fail);
                // Retreating counts the Shark.SailAway statistic and closes the SharkAttack
                // message.
                _statisticsInc.Fire("Shark.SailAway");
                _eventMessage.Fire("SharkAttack", EventMessageType.Finish);
            }
        }

        public override void ActionStart()
        {
            // First-start setup: the transition table, the new-player check, and for returning
            // players the attack timer.
            if (_sequence == null)
            {
                GenerateLogic();
                _newPlayer = CheckNewPlayer();
                if(!_newPlayer)
                    _attack.StartTimerForNextAttack();
            }
            
            D.Log("start "+_markerForSequence);
            switch (_markerForSequence)
            {
                // Pause
                case 0:
                    _damageable.DestroyEnemyMarker();
                    StartRestoreHP();
                    // Idle receives the movement speed as a string, plus the "newplayer" tag while
                    // the tutorial listener is active or an empty string otherwise.
                    _move.Idle(_model.MovementSpeed.ToString(), (_newPlayer)? "newplayer" : string.Empty);
                    break;
                // Surface
                case 1:
                    StartRestoreHP();
                    _move.MoveToNearObject(5f);
                    break;
                // Attack surface
                case 2:
                    _damageable.CreateEnemyMarker(true);
                    _enemyCreate.Fire(this);
                    // SharkEvent counts the event and picks the "tutorial" or "normal" mode for
                    // this bite.
                    _attack.MeleeAttack(new []{SharkEvent()});
                    break;
                // Destroy obj
                case 3:
                    _attack.Stop();
                    _enemyDestroy.Fire(this);
                    // The construction is removed before Done is reported for this action.
                    RaftDestroy();
                    _actionDone.Fire(GetUid, TypeEndAction.Done);
                    break;
                // Going to player
                case 4:
                    StartRestoreHP();
                    _move.MoveToPlayer(3f);
                    break;
                // Attack player
                case 5:
                    // Player attack arguments are target, damage and speed as strings, with no
                    // icon.
                    _attack.MeleeAttack(new [] {"player", ScoreDamage().ToString(),_model.AttackSpeed.ToString()});
                    break;
                // Die
                case 6:
                    _damageable.StopRestoreHP();
                    _damageable.DestroyEnemyMarker();
                    _attack.Stop();
                    _move.Stop();
                    // The death animation gets no callback, so no Done comes from it; OnDie sets
                    // this marker itself.
                    _move.StartAnimation(1 ,null);
                    break;
                // Going away
                case 7:
                    _damageable.StopRestoreHP();
                    _damageable.CreateMarkerForPickUp();
                    MakePickable();
                    _move.Stop();
                    _attack.Stop();
                    break;
            }
        }

        public override void StartEnemy()
        {
            // Resets to marker 0 and clears _isDie. The model and uid are handed to the components
            // before ActionStart, so they are ready for the first action.
            _markerForSequence = 0;
            _isDie = false;
            _damageable.SetModel(_model);
            _attack.SetUid(GetUid);
            _move.SetUid(GetUid);
            ActionStart();
        }
        
        
        /// <summary>
        /// Check quest event for new player
        /// </summary>
        /// <returns></returns>
        private bool CheckNewPlayer()
        { 
            // The player counts as new only with player data, a tutorial manager and a tutorial
            // index below 3; only then are the listeners added.
            if (_playerManager.GetPlayerJson() == null || _tutorialManager == null || _tutorialManager.CurrentTutorial() >= 3)
                return false;
            
            _statistics.Listen(_eventName);
            _statisticEvent.Listen(OnStatisticEvent);
            return true;

        }
        
        /// <summary>
        /// Drop is available to pick from water
        /// </summary>
        private void MakePickable()
        {
            _dropContainer.enabled = true;
            _enemyObject.layer = LayerMask.NameToLayer("DropContainer");
            _enemyDestroy.Fire(this);
        }

        protected override void OnDie()
        {
            _barPanel.Show(false);
            _barPanel.AvailableToShow = false;
            _damageable.OnDie();
            _attack.Unlisten();
            // Listeners are removed only while still registered, mirroring CheckNewPlayer.
            if (_newPlayer)
            {
                _statistics.Unlisten(_eventName);
                _statisticEvent.Unlisten(OnStatisticEvent);
            }
            // The death marker is entered directly instead of through _sequence, and SharkRestart
            // then schedules a replacement shark.
            _markerForSequence = 6;
            ActionStart();
            _enemySpawingManager.SharkRestart();
        }
        
        /// <summary>
        /// Checking the quest statistic event
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="entry"></param>
        private void OnStatisticEvent(string uid, StatisticEntry entry)
        {
            Debug.Log("event="+uid + ",entry=" + entry.Total);
            Debug.Log("newplayer="+_newPlayer);
            // Events count only if they are the spear statistic, the player still counts as new,
            // and the active scene is named Game. The flag is cleared before Done, so later events
            // do nothing.
            if (uid == _eventName && _newPlayer)
            {
                if (SceneManager.GetActiveScene().name == "Game")
                {
                    _newPlayer = false;
                    _statistics.Unlisten(_eventName);
                    _statisticEvent.Unlisten(OnStatisticEvent);
                    Debug.Log("Action");
                    _actionDone.Fire(GetUid, TypeEndAction.Done);
                }
            }
        }

        private void StartRestoreHP()
        {
            // Regeneration starts only when health is below MaxHP.
            if (_currentHp < _model.MaxHP)
            {
                _fixedHP = _currentHp;
                _damageable.RestoreHP(TIME_TO_RESTORE_HEALTH, RestoreHP);
            }
        }

        private void RestoreHP(bool endRestore)
        {
            // Negative damage heals. With MaxHP 100 and _fixedHP 40, each partial callback heals
            // (100 - 40) / 5 = 12, and the final callback heals a full 100.
            if (endRestore)
                DoDamage(-_model.MaxHP);
            else
                DoDamage(-(_model.MaxHP - _fixedHP)/TIME_TO_RESTORE_HEALTH);
        }
        
        private void RaftDestroy()
        {
            // Nothing is removed or announced when there is no near object.
            ConstructionInstance instance = _attack.GetNearObject();
            
            // If object is exist
            if (instance != null)
            {
                _builder.RemoveObject(instance.Uid);
                _statisticsInc.Fire("shark.destroyBuild");
                _eventMessage.Fire("SharkAttack", EventMessageType.Finish);
                _eventMessage.Fire("SharkDestroy", EventMessageType.Timer);
            }
            
        }

        private string SharkEvent()
        {
            StatisticEntry entry = _statistics.GetEntry("shark.event");
            // A missing entry or a total of 0 means no shark event has been counted yet, so the
            // first returns "tutorial". Both paths increment the counter and post the start
            // message.
            if ((entry == null || entry.Total == 0))
            {
                _statisticsInc.Fire("shark.event");
                _eventMessage.Fire("SharkAttack", EventMessageType.Start);
                return "tutorial";
            }

            _statisticsInc.Fire("shark.event"); 
            _eventMessage.Fire("SharkAttack", EventMessageType.Start);
            return "normal";
        }

        /// <summary>
        /// GenerateLogicForZombie
        /// </summary>
        private void GenerateLogic()
        {
            _sequence = new List<Step>();
            
            // Swimming -> Surface
            _sequence.Add(new Step(0, 1, 0, 4));
            
            // Surface -> Attack surface
            _sequence.Add(new Step(1, 2, 0, 4));
            
            //Attack surface -> Hide on deep
            _sequence.Add(new Step(2, 3, 0));
            _sequence.Add(new Step(3, 0, 0));
            
            // Surface -> Going to player
            _sequence.Add(new Step(4, 5, 0, 4));
            
            // Going to player -> Attack player
            _sequence.Add(new Step(5,  4,0));
            
            // Attack player -> Die
            _sequence.Add(new Step(6, 7, -1));
            // Death (6) leads to 7 and 7 leads to -1, which no case in ActionStart handles.
            _sequence.Add(new Step(7,  -1, -1));
        }
    }   
}
