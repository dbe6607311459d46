/*
 * Drives one enemy instance as a step machine. Initialiaze gathers the components on the enemy
 * object, copies the model and subscribes to the shared signals; StartEnemy then resets the step
 * marker and runs the first action. Subclasses build _sequence and map each marker value to
 * movement, animation and attack calls in ActionStart. When an _actionDone signal carries this
 * enemy's uid, OnActionDone finds the current step, follows its Done, Fail or AddAction transition
 * and calls ActionStart again. DoDamage tracks hit points and the health bar and hands over to
 * OnDie, which in the base version turns the body into a drop container and removes it from
 * EnemyFabric.
 */
using System;
using System.Collections.Generic;
using Acme.Analytics;
using DamageSystem.HealthBar;
using DefaultNamespace.Survival.Ai.Enemy.Interfaces;
using DG.Tweening;
using Survival.Ai.Enemy;
using Survival.Components;
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace DefaultNamespace.Survival.Ai.Enemy
{
    /// <summary>
    /// A node of an enemy's action graph: Id is the marker value the step answers to, and each
    /// Transtion field is the Id to move to for one kind of action end. A constructor that omits a
    /// transition leaves it at 0, so that outcome sends the enemy back to step 0.
    /// </summary>
    public class Step
    {
        public int Id;
        public int TranstionWhenDone;
        public int TranstionWhenFail;
        public int TranstionWhenAddAction;


        public Step(int id, int transtionWhenDone)
        {
            Id = id;
            TranstionWhenDone = transtionWhenDone;
        }

        public Step(int id, int transtionWhenDone, int transtionWhenFail)
        {
            Id = id;
            TranstionWhenDone = transtionWhenDone;
            TranstionWhenFail = transtionWhenFail;
        }

        public Step(int id, int transtionWhenDone, int transtionWhenFail, int transtionWhenAddAction)
        {
            Id = id;
            TranstionWhenDone = transtionWhenDone;
            TranstionWhenFail = transtionWhenFail;
            TranstionWhenAddAction = transtionWhenAddAction;
        }
    }

    [Serializable]
    public class EnemyModel
    {
        public string Uid;
        public string Icon;
        public int Level;
        public float MovementSpeed;
        public float MaxHP;
        public float MinDamage;
        public float MaxDamage;
        public float Armor;
        public float AttackSpeed;
        public float AttackRange;
        public int Exp;
        public string ContainerId;


        /// <summary>
        /// Copies every field into a new instance, so each enemy works on its own object rather
        /// than the one handed to Initialiaze; all fields are value types or strings.
        /// </summary>
        public EnemyModel Clone() => new EnemyModel()
        {
            Uid = this.Uid,
            Icon = this.Icon,
            Level = this.Level,
            MovementSpeed = this.MovementSpeed,
            MaxHP = this.MaxHP,
            MinDamage = this.MinDamage,
            MaxDamage = this.MaxDamage,
            Armor = this.Armor,
            AttackSpeed = this.AttackSpeed,
            AttackRange = this.AttackRange,
            Exp = this.Exp,
            ContainerId = this.ContainerId
        };
    }

    public abstract partial class BaseEnemyManager
    {
        //Промежуточные состояния
        protected List<Step> _sequence; //Тут логика действий 
        /// <summary>
        /// Holds the Id of the current step, not a list index; OnActionDone searches _sequence for
        /// a step with this Id.
        /// </summary>
        protected int _markerForSequence; //Переменная для логики выше

        protected GameObject _enemyObject;
        protected EnemyModel _model;
        protected IEnemyMove _move;
        protected IEnemyAttack _attack;
        protected BaseDamageableView _damageable;
        protected DropContainerComponent _dropContainer;
        protected UIHealthBarPanel _barPanel;

        /// <summary>
        /// Set to MaxHP in Initialiaze; DoDamage subtracts with no floor, so it can drop below
        /// zero.
        /// </summary>
        protected float _currentHp;

        [Inject] private readonly AddExpirience _addExpirience;
        /// <summary>
        /// Set on the first hit to a non-"Shark" enemy and never reset, not even by StartEnemy, so
        /// "fight.counterattack" is sent at most once per manager.
        /// </summary>
        private bool _isAlreadyPlayerKickUs;


        [Inject] protected EnemyActionDone _actionDone;
        [Inject] protected EnemyCreate _enemyCreate;
        [Inject] protected EnemyDestroy _enemyDestroy;
        [Inject] protected EnemyFabric _enemyFabric;
        [Inject] protected VehicleArrivedToPoint _vehicleArrivedToPoint;
        [Inject] protected AnalyticsManager _analytics;

        protected bool _isDie = false;


        public EnemyModel GetModel => _model;
        /// <summary>
        /// Appending the Unity instance ID keeps the uid distinct per spawned object even when
        /// several enemies share one model Uid; OnActionDone compares incoming uids against this
        /// value.
        /// </summary>
        public string GetUid => _model.Uid + _enemyObject.GetInstanceID();

        public string GetTruncateUid => _model.Uid;
        public GameObject GetObject => _enemyObject;

        /// <summary>
        /// Must run before StartEnemy, because it fills the component fields and subscribes to the
        /// signals that ActionStart may fire at once.
        /// </summary>
        public void Initialiaze(GameObject enemyObject, EnemyModel model, UIHealthBarPanel barPanel)
        {
            _enemyObject = enemyObject;


            _move = _enemyObject.GetComponent<IEnemyMove>();
            _attack = enemyObject.GetComponent<IEnemyAttack>();
            _damageable = enemyObject.GetComponent<BaseDamageableView>();
            _dropContainer = enemyObject.GetComponent<DropContainerComponent>();
            _model = model.Clone();

            _barPanel = barPanel;

            _currentHp = _model.MaxHP;

            // The bar starts full and hidden; DoDamage makes it showable on the first hit.
            _barPanel.SetNormalizedValue(1f);
            _barPanel.AvailableToShow = false;

            Listen();
        }

        public virtual void StartEnemy()
        {
            // The Shark check here and in DoDamage uses the model Uid without the instance ID.
            if (GetTruncateUid != "Shark")
            {
                _analytics.Event("fight.start");
            }

            // Resetting the marker and _isDie lets a manager start again from step 0; the move and
            // attack components receive the per-instance uid.
            _markerForSequence = 0;
            _isDie = false;
            _move.SetUid(GetUid);
            _attack.SetUid(GetUid);
            _damageable.SetModel(_model);
            _enemyCreate.Fire(this);
            ActionStart();
        }

        public abstract void ActionStart();

        private void Listen()
        {
            if (_attack != null)
            {
                _attack.Listen();
            }

            // These signals are shared by all enemies, so each handler filters by uid or by
            // vehicle name.
            _actionDone.Listen(OnActionDone);
            _vehicleArrivedToPoint.Listen(OnVehicleMoved);
        }

        protected virtual void OnVehicleMoved(string name, int point)
        {
        }

        protected int ScoreDamage()
        {
            // Unity's float Random.Range includes both ends and the cast truncates: with MinDamage
            // 5 and MaxDamage 10 the float falls in 5..11, so 5 to 10 come out, and 11 only when
            // the top end is returned exactly.
            return (int) UnityEngine.Random.Range(_model.MinDamage, _model.MaxDamage + 1);
        }

        /// <summary>
        /// The loop has no break, so the last step whose Id matches wins. If none matches, index
        /// stays -100 and the signal is ignored, which leaves a marker with no Step at rest.
        /// Example: at marker 2 with Step(2, 3, 0, 4), an AddAction moves the marker to 4 and
        /// starts that action.
        /// </summary>
        private void OnActionDone(string uid, TypeEndAction type)
        {
            if (uid != GetUid) return;
            int index = -100;
            for (int i = 0; i < _sequence.Count; i++)
            {
                if (_sequence[i].Id == _markerForSequence)
                {
                    index = i;
                }
            }

            if (index < 0 || index >= _sequence.Count)
            {
                return;
            }

            switch (type)
            {
                case TypeEndAction.Done:
                    _markerForSequence = _sequence[index].TranstionWhenDone;
                    break;
                case TypeEndAction.Fail:
                    _markerForSequence = _sequence[index].TranstionWhenFail;
                    break;
                case TypeEndAction.AddAction:
                    _markerForSequence = _sequence[index].TranstionWhenAddAction;
                    break;
            }

            ActionStart();
        }

        /// <summary>
        /// Enables the drop container, moves the object to the DropContainer layer and tag, fires
        /// EnemyDestroy, awards the model's Exp and asks EnemyFabric to remove this manager, which
        /// calls Clear. ManagerZombie, ManagerCommando, ManagerCommandoOnRaft and
        /// ManagerZombieSoldier override it without calling base, so they skip the Exp award and
        /// factory removal here.
        /// </summary>
        protected virtual void OnDie()
        {
            _dropContainer.enabled = true;
            _enemyObject.layer = LayerMask.NameToLayer("DropContainer");
            _enemyObject.tag = "DropContainer";
            _enemyDestroy.Fire(this);

            _damageable.OnDie();

            _addExpirience.Fire(this.GetModel.Exp);
            _enemyFabric.Destroy(_enemyObject.GetInstanceID());
            _attack.Unlisten();
        }

        //Поскольку обратился к ссылке класса  BaseEnemyManager пришлось писать публичный интерфейсный метод.
        public void Clear()
        {
            _damageable.OnPickup();
        }

        /// <summary>
        /// Negative damage heals. Death runs once per manager through _isDie, except when the model
        /// uid contains "ZombieCommando", where every hit at or below zero runs OnDie again. A
        /// lethal hit returns before the bar update, while a hit on an enemy already marked dead
        /// falls through to it.
        /// </summary>
        public virtual void DoDamage(float damage)
        {
            if (GetTruncateUid != "Shark" && _isAlreadyPlayerKickUs == false)
            {
                _isAlreadyPlayerKickUs = true;
                _analytics.Event("fight.counterattack");
            }

            _currentHp = _currentHp - damage;
            if (_currentHp <= 0)
            {
                if ((_isDie == false) || GetTruncateUid.Contains("ZombieCommando"))
                {
                    Debug.Log("Enemy is die!!");
                    _isDie = true;
                    OnDie();
                    return;
                }
            }

            // Anything within 1% of MaxHP counts as full: with MaxHP 100, a heal to 99.5 snaps to
            // 100 and a bar hide is scheduled for 3 seconds later, although the lines below first
            // make the bar showable again.
            if (_currentHp >= _model.MaxHP * 0.99f)
            {
                _currentHp = _model.MaxHP;
                Debug.Log("Overheal!");
                DOVirtual.DelayedCall(3, () =>
                {
                    _barPanel.AvailableToShow = false;
                    _barPanel.Show(false);
                });
            }


            var normalizedValue = _currentHp / _model.MaxHP;
            _barPanel.SetNormalizedValue(normalizedValue);
            _barPanel.AvailableToShow = true;

            // Heals and zero damage update the bar without the damage reaction.
            if (damage > 0)
                _damageable.OnDamage();
        }


        public void Pause()
        {
            if (_move != null)
                _move.Pause();
            if (_attack != null)
                _attack.Pause();
        }


        public void Resume()
        {
            if (_move != null)
                _move.Resume();
            if (_attack != null)
                _attack.Resume();
        }


        /// <summary>
        /// Works like the start of the base OnDie, but also disables a CapsuleCollider if there is
        /// one, leaves the tag unchanged and awards no Exp; ManagerZombieSoldier calls it at its
        /// last step.
        /// </summary>
        protected virtual void MakeDropContainer()
        {
            _dropContainer.enabled = true;
            _enemyObject.layer = LayerMask.NameToLayer("DropContainer");
            var collider = _enemyObject.GetComponent<CapsuleCollider>();
            if (collider != null)
                collider.enabled = false;
            _enemyDestroy.Fire(this);
        }
    }
}
