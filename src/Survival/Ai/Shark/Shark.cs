/*
 * Runs a shark that swims on the water plane with a CharacterController, steering toward one
 * target at a time with ramped speed. Update calls Move and Turn every frame and then picks a
 * behaviour. A zombie-raft hunt comes first once StartHuntForZombieRaft has been called. Otherwise
 * the shark chases the player below y = 0 or patrols waypoints. Once the event timer expires, it
 * runs a timed attack: it picks the nearest building, waits until it has stopped beside it, then
 * counts down and removes it. The _delay deadline, the new-player flag and the _event/_action
 * flags together decide when an attack can begin.
 */
using System;
using System.Linq;
using Construct.Model;
using DefaultNamespace.Survival.Ai.Enemy;
using Installers;
using Markers.Models;
using Markers.Signals;
using Save.Models;
using Setting.Models;
using Statistics;
using Statistics.Models;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Signals;
using Survival.Windows;
using UnityEngine;
using Zenject;
using Quests;

namespace Survival.Ai.Shark
{
    public partial class Shark : MonoBehaviour
    {
        /// <summary>
        /// Statistic key whose arrival ends new-player mode.
        /// </summary>
        private const string _eventName = "player.get.spear";

        private Damage _damage;
        private DamageOnZombieRaft _damageOnZombieRaft;
        private DamageWithPosition _damageWithPosition;
        private Pause _onPause;
        private ListenMarker _listenMarker;
        private UnlistenMarker _unlistenMarker;
        private GameSettings _settings;
        private PlayerManager _playerManager;
        private TutorialManager _tutorialManager;
        private StatisticsManager _statistics;
        private StatisticEvent _statisticEvent;
        private StatisticsInc _statisticsInc;
        private EventMessage _eventMessage;
        private Builder _builder;
        private EnemyCreate _onEnemyCreate;
        private EnemyDestroy _onEnemyDestroy;
        private DefaultNamespace.Survival.Ai.Enemy.EnemyFabric _enemyFabric;
        private BaseEnemyManager _enemyManager;

        [SerializeField] private GameObject _player;
        [SerializeField] private GameObject _body;
        [SerializeField] private GameObject _circles;
        [SerializeField] private Waypoints _area;
        [SerializeField] private CharacterController _character;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _soundEnter;
        [SerializeField] private AudioClip _soundDestroy;
        [SerializeField] private LayerMask _layer;
        /// <summary>
        /// Seconds between attack events; _delay is set this far ahead whenever the next event is
        /// scheduled.
        /// </summary>
        [SerializeField] private float _eventTime;
        /// <summary>
        /// Seconds an attack event lasts before the targeted building is removed, except on the
        /// first event ever.
        /// </summary>
        [SerializeField] private float _destroyTime;
        [SerializeField] private float _vibrateDelay;
        /// <summary>
        /// Base damage per bite; halved while _bites is zero.
        /// </summary>
        [SerializeField] private int _rate;
        [SerializeField] private float _moveSpeed;
        [SerializeField] private float _forceSpeed;
        [SerializeField] private float _stopSpeed;
        [SerializeField] private float _turnSpeed;

        private Animator _sharkAnimator;
        private Animator _cameraAnimator;
        private Marker _sharkMarker;
        private ConstructionInstance _currentElement;
        private bool _isPause;
        private bool _isNewPlayer;
        private bool _event;
        private bool _action;
        private bool _huntForZombieRaft;
        /// <summary>
        /// Time.time after which the next attack event may begin; rebased across pauses.
        /// </summary>
        private float _delay;
        /// <summary>
        /// Seconds left until _delay, saved on pause and added back on resume.
        /// </summary>
        private float _timerStoped;
        /// <summary>
        /// Seconds left in a running attack event; EndEvent runs once it reaches zero.
        /// </summary>
        private float _destroyTimer;
        private float _vibrateTime;
        private float _huntTime;
        private int _bites;
        private int _currentRate;
        /// <summary>
        /// Speed cap, set to 4 by ForceMove or 1 by SlowMove; Move clamps _actualSpeed into
        /// 0.._speedMax.
        /// </summary>
        private float _speedMax;
        private float _actualSpeed;
        /// <summary>
        /// Compared with the squared distance to _target, so a value of 2.4 means about 1.55 units.
        /// </summary>
        private float _stopDistance;
        private int _currentWaypoint;
        private Vector3 _target;
        private Vector3 _moveDirection;
        private Vector3 _raftPosition;


        public bool IsPaused => _isPause;

        [Inject]
        private void Init(Damage damage, DamageOnZombieRaft damageOnZombieRaft, DamageWithPosition damageWithPosition,
            Pause onPause,ListenMarker listenMarker, UnlistenMarker unlistenMarker,
            GameSettings settings, PlayerManager playerManager, TutorialManager tutorialManager, StatisticsManager statistics,
            StatisticEvent statisticEvent, StatisticsInc statisticsInc, EventMessage eventMessage, Builder builder,
            EnemyCreate onEnemyCreate, EnemyDestroy onEnemyDestroy, DefaultNamespace.Survival.Ai.Enemy.EnemyFabric enemyFabric)
        {
            _damage = damage;
            _damageOnZombieRaft = damageOnZombieRaft;
            _damageWithPosition = damageWithPosition;
            _onPause = onPause;
            _listenMarker = listenMarker;
            _unlistenMarker = unlistenMarker;
            _settings = settings;
            _playerManager = playerManager;
            _tutorialManager = tutorialManager;
            _statistics = statistics;
            _statisticEvent = statisticEvent;
            _statisticsInc = statisticsInc;
            _eventMessage = eventMessage;
            _builder = builder;
            _onEnemyCreate = onEnemyCreate;
            _onEnemyDestroy = onEnemyDestroy;
            _enemyFabric = enemyFabric;
        }

        void Start()
        {
            _enemyManager = _enemyFabric.GetManager(gameObject.GetInstanceID());
            _sharkAnimator = GetComponent<Animator>();
            _cameraAnimator = Camera.main.GetComponent<Animator>();
            RandomPoint();
            // _speedMax is still zero here because neither ForceMove nor SlowMove has run.
            // _actualSpeed therefore starts at 0 and stays there until Patrol or a hunt raises the
            // cap.
            _actualSpeed = _speedMax;

            // Pause converts the absolute deadline to time remaining and back. For example, with
            // _delay 130 and a pause at 100, 30 s are stored, and resuming at 160 moves _delay to
            // 190. Shaking stops while paused and comes back only if an event is running.
            _onPause.Listen(isPause =>
            {
                _isPause = isPause;
                if (_isPause)
                {
                    _audioSource.Pause();
                    SetScreenAnim(false);
                    _timerStoped = _delay - Time.time;
                }
                else
                {
                    _audioSource.UnPause();
                    if (_event)
                    {
                        SetScreenAnim(true);
                    }
                    _delay = Time.time + _timerStoped;
                }
            });

            // A missing player record counts as tutorial done, so the first event is scheduled
            // _eventTime seconds from now; otherwise new-player mode may hold events back.
            if (_playerManager.GetPlayerJson() == null || _playerManager.GetPlayerJson().IsDoneTutorial)
            {
                _isNewPlayer = false;
                _delay = Time.time + _eventTime;
            }
            else
            {
                SetNewPlayer();
            }
        }

        /// <summary>
        /// Enters new-player mode only if the spear statistic has never been recorded, then waits
        /// for that statistic, which clears the mode. If it already has a nonzero total, nothing
        /// changes and _delay keeps its value.
        /// </summary>
        public void SetNewPlayer()
        {
            var entry = _statistics.GetLocalEntry(_eventName);
            if (entry == null || entry.Total == 0)
            {
                _statistics.Listen(_eventName);
                _statisticEvent.Listen(OnStatisticEvent);
                _isNewPlayer = true;
            }
        }

        private void OnStatisticEvent(string uid, StatisticEntry entry)
        {

            if (uid == _eventName)
            {
                _isNewPlayer = false;
                _statistics.Unlisten(_eventName);
                _statisticEvent.Unlisten(OnStatisticEvent);
            }
        }

        /// <summary>
        /// Clears new-player mode and stores _eventTime as the remaining time; _delay itself only
        /// changes when the pause signal next reports a resume.
        /// </summary>
        public void StartEvent()
        {
            _isNewPlayer = false;
            _timerStoped = _eventTime;
        }

        private void OnTutorial()
        {
            StartEvent();
        }

        void Update()
        {
            Move();
            Turn();

            if (_sharkMarker != null)
            {
                _sharkMarker.Position = transform.position;
            }
            // The event flag latches once the deadline passes and stays set until EndEvent clears
            // it.
            if (!_isNewPlayer && Time.time > _delay)
            {
                _event = true;
            }
            // A zombie-raft hunt overrides every other behaviour, including a pending event.
            if (_huntForZombieRaft)
            {
                HuntForZombieRaft();
                return;
            }
            if (!_event)
            {
                if (_player.transform.position.y < 0f && !_isNewPlayer)
                {
                    _body.transform.eulerAngles = new Vector3(_body.transform.eulerAngles.x, _body.transform.eulerAngles.y, -33);
                    _sharkAnimator.SetBool("Attack",true);
                    Hunt();
                }
                else
                {
                    _body.transform.eulerAngles = new Vector3(_body.transform.eulerAngles.x, _body.transform.eulerAngles.y, -7);
                    _sharkAnimator.SetBool("Attack", false);
                    Patrol();
                }
            }
            else
            {
                if (!_action)
                {
                    Event();
                }

                // Vibration repeats every _vibrateDelay seconds while the countdown runs.
                if (_action)
                {
                    if (_destroyTimer <= 0f)
                    {
                        EndEvent();
                    }
                    else
                    {
                        if (_vibrateTime < Time.time)
                        {
                            _settings.HandleVibration();
                            _vibrateTime = Time.time + _vibrateDelay;
                        }
                        _destroyTimer -= Time.deltaTime;
                    }
                }

            }
        }

        /// <summary>
        /// Aims at the player with a squared stop distance of 2.4, so the shark coasts to a halt
        /// about 1.55 units away. A bite lands only when speed has dropped to exactly zero inside
        /// that range and more than 2 s have passed since the last bite. Each bite fires both the
        /// plain and the positioned damage signals.
        /// </summary>
        private void Hunt()
        {
            ForceMove();
            Target(_player.transform.position, 2.4f);
            if (_actualSpeed == 0f && _moveDirection.sqrMagnitude < 2.4f && Time.time - _huntTime > 2f)
            {
                RefreshRates();
                _huntTime = Time.time;
                _damage.Fire("Shark", _currentRate);
                _damageWithPosition.Fire("Shark",_currentRate, transform.position);
            }
        }

        /// <summary>
        /// Bites the raft every 2 s once the shark has nearly stopped (speed under 0.2) within 1
        /// unit of it; until then it keeps retargeting the raft position with stop distance 1.
        /// </summary>
        private void  HuntForZombieRaft()
        {
            ForceMove();
            if (Math.Abs(_actualSpeed) < 0.2f && _moveDirection.sqrMagnitude < 1f)
            {
                if (Time.time - _huntTime > 2f)
                {
                    RefreshRates();
                    _huntTime = Time.time;
                    _damageOnZombieRaft.Fire("Shark", _currentRate);
                }
            }
            else
            {
                Target(_raftPosition, 1f);
            }
        }

        public void StartHuntForZombieRaft(Vector3 positionRaft)
        {
            _body.transform.eulerAngles = new Vector3(_body.transform.eulerAngles.x, _body.transform.eulerAngles.y, -25);
            _sharkAnimator.SetBool("Attack",true);
            _raftPosition = positionRaft;
             _huntForZombieRaft = true;
        }

        public void StopHuntForZombieRaft()
        {
            _body.transform.eulerAngles = new Vector3(_body.transform.eulerAngles.x, _body.transform.eulerAngles.y, -7);
            _sharkAnimator.SetBool("Attack", false);
            _huntForZombieRaft = false;
        }

        /// <summary>
        /// Switches to the next waypoint within squared distance 10, about 3.16 units. That is
        /// before deceleration begins at the 1-unit stop distance, so patrol keeps moving. Also
        /// removes any attack marker on every patrol frame.
        /// </summary>
        private void Patrol()
        {
            DestroyMarker();
            SlowMove();
            if (_moveDirection.sqrMagnitude <= 10f)
            {
                NextPoint();
            }
        }

        /// <summary>
        /// Clears _currentElement before ending the event, so EndEvent leaves the building in
        /// place.
        /// </summary>
        public void ApplyDamage()
        {
            _currentElement = null;
            EndEvent();
        }

        /// <summary>
        /// Forces an event right away: _delay 0 lets Update latch _event on the next frame. The
        /// countdown is preset here, but EventStart overwrites it.
        /// </summary>
        public void OnEvent()
        {
            _destroyTimer = _destroyTime;
            _delay = 0f;
            _isNewPlayer = false;
            Event();
        }

        /// <summary>
        /// Works in two phases across frames. Without a target, it picks the nearest collider at y
        /// = 0 within 200 units, stores its ConstructionInstance and heads there at the fast cap
        /// with squared stop distance 10. With a target, it waits until Move has slowed the shark
        /// to zero and then starts the attack. If the chosen collider has no ConstructionInstance,
        /// the search repeats on the next frame.
        /// </summary>
        private void Event()
        {
            if (_currentElement == null)
            {
                var cols = Physics.OverlapSphere(transform.position, 200f , _layer);
                if (cols.Length > 0)
                {
                    var objs = cols.ToList().FindAll(f => f.transform.position.y == 0f);
                    var sorted = objs.OrderBy((f) => Vector3.Distance(f.transform.position, transform.position));
                    var col = sorted.FirstOrDefault();
                    
                    if (col != null)
                    {
                        _currentElement = col.GetComponent<ConstructionInstance>();

                        Target(col.transform.position, 10);
                        ForceMove();
                    }
                }
            }
            else if (!_action && _actualSpeed == 0)
            {
                EventStart();
            }
        }

        private void EventStart()
        {

            _body.transform.eulerAngles = new Vector3(_body.transform.eulerAngles.x, _body.transform.eulerAngles.y, -32);
            _sharkAnimator.SetBool("Attack",true);
            _action = true;
            _audioSource.clip = _soundEnter;
            _audioSource.loop = true;
            _audioSource.Play();
            SetMarker();
            SetScreenAnim(true);

            // The first shark event ever, with no recorded shark.event, gets a countdown so long
            // that it does not time out in practice; ApplyDamage ends it directly. Later events
            // last _destroyTime.
            var entry = _statistics.GetEntry("shark.event");
            if (entry == null || entry.Total == 0)
            {
                _statisticsInc.Fire("shark.event");
                _destroyTimer = 99999999;
                _eventMessage.Fire("SharkAttack",EventMessageType.Start);
                _onEnemyCreate.Fire(_enemyManager);
                return;
            }
            _statisticsInc.Fire("shark.event");
            _eventMessage.Fire("SharkAttack",EventMessageType.Start);
            _onEnemyCreate.Fire(_enemyManager);
            _destroyTimer = _destroyTime;
        }

        /// <summary>
        /// Shared end of an event: resets visuals and sound, reports the finish and removes the
        /// building if one is still targeted. It then schedules the next event _eventTime seconds
        /// ahead and returns to slow patrol toward the next waypoint.
        /// </summary>
        private void EndEvent()
        {
            _body.transform.eulerAngles = new Vector3(_body.transform.eulerAngles.x, _body.transform.eulerAngles.y, -7);
            _sharkAnimator.SetBool("Attack", false);
            _audioSource.loop = false;
            _audioSource.PlayOneShot(_soundDestroy);
            _eventMessage.Fire("SharkAttack",EventMessageType.Finish);
            _onEnemyDestroy.Fire(_enemyManager);
            if (_currentElement != null)
            {
                _builder.RemoveObject(_currentElement.Uid);
                _currentElement = null;
                _statisticsInc.Fire("shark.destroyBuild");
                _eventMessage.Fire("SharkDestroy",EventMessageType.Timer);
            }
            _delay = Time.time + _eventTime;
            _event = false;
            _action = false;
            NextPoint();
            SlowMove();
            SetScreenAnim(false);
        }

        void OnTriggerEnter(Collider other)
        {
            D.Plain(other.name).Red.Log();
        }

        void OnCollisionEnter(Collision other)
        {
            D.Plain(other.collider.name).Red.Log();
        }

        private void SetScreenAnim(bool cond)
        {
            _cameraAnimator.SetBool("Shaking", cond);
        }

        /// <summary>
        /// Creates and registers the map marker once per event; DestroyMarker unregisters it.
        /// </summary>
        private void SetMarker()
        {
            if (_sharkMarker == null)
            {
                _sharkMarker = new Marker("shark", "fin_quest", transform.position, 0.1f, Color.red, Color.red, false, true, null);
                _listenMarker.Fire(_sharkMarker);
            }
        }

        /// <summary>
        /// Called on every patrol frame; repeated calls only hide the circles again.
        /// </summary>
        private void DestroyMarker()
        {
            if (_sharkMarker != null)
            {
                _unlistenMarker.Fire(_sharkMarker);
                _sharkMarker = null;
            }
            _circles.SetActive(false);
        }

        public void Load(SharkJson json)
        {
            _bites = json.BitesCount;
        }

        /// <summary>
        /// Uses integer halving: _rate 15 gives 7 while _bites is zero.
        /// </summary>
        private void RefreshRates()
        {
            _currentRate = _bites == 0 ? _rate / 2 : _rate;
        }

        /// <summary>
        /// Flattens the target onto the plane y = 0; stopDistance is compared with a squared
        /// distance.
        /// </summary>
        private void Target(Vector3 target, float stopDistance)
        {
            target.y = 0f;
            _target = target;
            _stopDistance = stopDistance;
        }

        /// <summary>
        /// Accelerates by _moveSpeed * _forceSpeed per second outside the stop range and
        /// decelerates by _stopSpeed per second inside it, clamped to 0.._speedMax. With _moveSpeed
        /// 2 and _forceSpeed 1.5, speed grows by 3 per second and reaches the slow cap of 1 in a
        /// third of a second. Motion is horizontal only, and the circles object turns to face the
        /// player every frame.
        /// </summary>
        private void Move()
        {
            _moveDirection = _target - transform.position;
            if (_moveDirection.sqrMagnitude <= _stopDistance)
            {
                _actualSpeed -= _stopSpeed * Time.deltaTime;
                _actualSpeed = Mathf.Clamp(_actualSpeed, 0f, _speedMax);
            }
            else
            {
                _actualSpeed += _moveSpeed * _forceSpeed * Time.deltaTime;
                _actualSpeed = Mathf.Clamp(_actualSpeed, 0f, _speedMax);
            }

            Vector3 motion = _moveDirection.normalized;
            motion.y = 0f;
            _character.Move(motion * _actualSpeed * Time.deltaTime);
            _circles.transform.LookAt(_player.transform);
        }

        private void ForceMove()
        {
            _speedMax = 4f;
        }

        private void SlowMove()
        {
            _speedMax = 1f;
        }

        private void Turn()
        {
            // Slerps a fraction of the way toward the target heading each frame; a larger
            // _turnSpeed turns faster.
            Quaternion toRotation = Quaternion.LookRotation(_target - transform.position);
            transform.rotation = Quaternion.Slerp(transform.rotation, toRotation, Time.deltaTime * _turnSpeed);
        }

        public void CreateNewWaypoints(float radius)
        {
            _area.SetSizeArea(radius);
        }

        public int CurrentWaypoint
        {
            get
            {
                return _currentWaypoint;
            }
            set
            {
                _currentWaypoint = value;
            }
        }

        /// <summary>
        /// Cycles waypoints with wraparound: with 4 points, index 3 goes to 0.
        /// </summary>
        private void NextPoint()
        {
            _currentWaypoint = (_currentWaypoint + 1) % _area.Length;
            Target(_area.GetPoint(_currentWaypoint), 1f);
        }

        /// <summary>
        /// Picks an index from 0 to Length - 1 and teleports there; an empty area makes the integer
        /// modulo throw DivideByZeroException.
        /// </summary>
        private void RandomPoint()
        {
            _currentWaypoint = UnityEngine.Random.Range(0, _area.Length) % _area.Length;
            Target(_area.GetPoint(_currentWaypoint), 1f);
            transform.position = _target;
        }

        void OnDrawGizmos()
        {
            Gizmos.DrawSphere(_target, 0.5f);
        }
    }
}
