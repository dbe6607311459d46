/*
 * Drives a throwable hook through a three-state cycle (None, Drop, Pull) run by PressStart, Press
 * and StopPress. In Drop, holding the press charges the throw force; in Pull, Press measures how
 * far the hook has come back. Drop launches the hook from the hand with a velocity scaled by that
 * force. Update moves it under gravity, raycasts against _maskHit, and once it has landed grabs
 * colliders in _mask within one unit and parents them to the hook. While _pull is set, the hook
 * slides horizontally toward the camera. Take hides the hook, reports what it caught through the
 * injected signals and resets the state to None.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Survival.Components;
using Survival.Components.Tags;
using UnityEngine;
using Zenject;

namespace Survival.Drawers
{

    public partial class HookDrawer : MonoBehaviour
    {
        [SerializeField] private LineRenderer _line;
        [SerializeField] private MeshFilter _mesh;
        [SerializeField] private LayerMask _maskHit;
        [SerializeField] private LayerMask _mask;
        [SerializeField] private float _speed = 10f;
        [SerializeField] private float _gravity = 9.8f;
        [SerializeField] private float _actionTime = 1f;
        [SerializeField] private float _hookBackSpeed = 2f;

        [Inject] private ArmsDrawer _armsDrawer;
        [Inject] private Survival.Signals.EventMessage _eventMessage;
        [Inject] private Survival.Signals.AddSpecialItem _getSpecial;
        [Inject] private Survival.Signals.GetPickable _getPickable;

        private Transform _hand;
        private Transform _camera;
        private int _defaultMask;

        private HookState _state;
        private bool _flying;
        private bool _pull;
        private float _force;
        private float _pressTime;
        private float _hookStartPullDist;
        private string _objectName;

        private Vector3 _position;
        private Vector3 _previous;
        private Vector3 _velocity;
        private RaycastHit _hit;
        private Quaternion _finalLook;
        private Vector2 _hookFlatPosition;
        private Vector2 _cameraFlatPosition;

        private Action<double> _onCollide;
        private Action _onMiss;

        /// <summary>
        /// Items caught by the hook; Update adds them while the hook is not flying, and Take
        /// empties the list.
        /// </summary>
        private readonly List<PickableComponent> _pickable = new List<PickableComponent>();

        public bool Flying
        {
            get { return _flying; }
        }

        private void Start()
        {
            this._hand = FindObjectOfType<HandTag>().transform;
            this._camera = Camera.main.transform;
            this.gameObject.SetActive(false);
            _defaultMask = LayerMask.NameToLayer("Default");
        }


        private void Update()
        {
            this._line.SetPosition(0, this._hand.position);
            this._line.SetPosition(1, this.transform.position);

            if (this._flying)
            {
                this._position += this._velocity * Time.deltaTime;
                Vector3 dir = this._position - this._previous;
                float magnitude = dir.magnitude;
                dir /= magnitude;

                if (magnitude > 0 &&
                    Physics.Raycast(this._previous, dir, out _hit, magnitude, _maskHit)
                    )
                {
                    this._flying = false;
                    this._position = this._hit.point;
                    this.transform.position = this._hit.point;

                    if (this._hit.collider.CompareTag("Water") || this._hit.collider.CompareTag("Item"))
                    {
                        // Zeroes pitch while keeping yaw and roll, giving the level orientation
                        // HookMoveToCam turns the hook toward on the way back.
                        _finalLook = Quaternion.Euler(0, this.transform.eulerAngles.y, this.transform.eulerAngles.z);

                        // Passes the horizontal distance to the camera at the moment of landing.
                        this._onCollide.Invoke(HookDistanceAtCamInV2());
                    }
                    else
                    {
                        _onMiss.Invoke();
                        _eventMessage.Fire("HookNotEnoughDistance", Windows.EventMessageType.Timer);
                    }

                }

                this._previous = this.transform.position;

                this.transform.position = this._position;

                this._velocity.y -= this._gravity * Time.deltaTime;

                this.transform.rotation = Quaternion.LookRotation(dir);

            }
            else
            {
                // Runs each frame the active hook is not flying. Every collider found is taken out
                // of pickup, parented and moved to the hook's centre over 0.4 seconds, then
                // collected; colliders in _mask are expected to carry a PickableComponent.
                Collider[] colliders = Physics.OverlapSphere(this.transform.position, 1f, _mask);

                foreach (var col in colliders)
                {
                    D.Log("Overlap", col.name);
                    
                    var floating = col.GetComponent<FloatingItemComponent>();
                    if (floating)
                    {
                        floating.IsFloating = false;
                    }

                    var pickable = col.GetComponent<PickableComponent>();
                    pickable.Disable();
                    pickable.IsPickable = false;

                    col.transform.SetParent(this.transform);
                    col.transform.DOLocalMove(Vector3.zero, 0.4f, false);

                    this._pickable.Add(pickable);
                }
            }

            if (_pull)
            {
                HookMoveToCam();
            }

        }

        /// <summary>
        /// Дополнительный метод анимации движения крючка
        /// </summary>
        private void HookMoveToCam()
        {
            if (this.transform.rotation != _finalLook)
            {
                // The factor 60 * deltaTime reaches 1 at 60 frames per second, so the rotation
                // reaches _finalLook almost at once.
                this.transform.rotation = Quaternion.Lerp(this.transform.rotation, _finalLook, 60f * Time.deltaTime );
            }

            // The target keeps the hook's own height, so it moves only in x and z; with _speed 10
            // and _hookBackSpeed 2 it travels 5 units per second.
            this.transform.position = Vector3.MoveTowards(this.transform.position, new Vector3(_camera.position.x, this.transform.position.y, _camera.position.z),
                        (this._speed / _hookBackSpeed) * Time.deltaTime);
        }

        private float HookDistanceAtCamInV2()
        {
            _hookFlatPosition.Set(transform.position.x, transform.position.z);
            _cameraFlatPosition.Set(_camera.position.x, _camera.position.z);

            // Uses the horizontal distance only, ignoring height.
            return Mathf.Clamp(Vector2.Distance(_hookFlatPosition, _cameraFlatPosition), 0, int.MaxValue);
        }


        /// <summary>
        /// Бросок крючка(расчет позиций, и.т.д.)
        /// </summary>
        public void Drop()
        {
            this._line.positionCount = 2;
            this.transform.position = this._hand.transform.position;
            this.transform.rotation = this._camera.transform.rotation;
            this.gameObject.SetActive(true);
            this._position = this.transform.position;
            this._previous = this._position;

            // The throw direction is forward, tilted up by a quarter, and scaled by _force from
            // Press (0 to 1). Force 1 with _speed 10 gives about 10.3 units per second; force 0
            // gives no velocity, so the hook just drops under gravity.
            this._velocity = this._speed * this.transform.TransformDirection(new Vector3(0, 0.25f, 1) * _force);

            this._flying = true;
        }

        /// <summary>
        /// Достать крючок из руки игрока
        /// </summary>
        public string[] Take()
        {
            this.gameObject.SetActive(false);
            
            this._line.SetPosition(0, Vector3.zero);
            this._line.SetPosition(1, Vector3.zero);

            List<string> uids = new List<string>();
            bool special = false;
            // Special items go to _getSpecial instead of the returned uids; every item also fires
            // _getPickable and is destroyed.
            for (int i = 0; i < this._pickable.Count; i++)
            {
                if (!this._pickable[i].Special)
                {
                    uids.Add(this._pickable[i].Uid);
                }
                else
                {
                    this._getSpecial.Fire(this._pickable[i].Uid);
                    special = true;
                }
                
                this._getPickable.Fire(this._pickable[i].Uid);
                this._pickable[i].Destroy();
            }
            this._pickable.Clear();

            this._state = HookState.None;

            // The failure message fires only when nothing at all was caught.
            if (uids.Count == 0 && special == false)
            {
                _eventMessage.Fire("HookingNotSucces", Windows.EventMessageType.Timer);
            }
            return uids.ToArray();
        }

        public void Listen(Action<double> onCollide, Action onMiss)
        {
            this._onCollide = onCollide;
            this._onMiss = onMiss;
        }

        public void Unlisten()
        {
            this._onCollide = null;
            this._onMiss = null;
        }

        public void PressStart()
        {
            // The first press starts charging a throw and copies the held tool's mesh. The second
            // press enters Pull and stores the current distance as the baseline. Any later press
            // turns on pulling toward the camera.
            if (this._state == HookState.None)
            {
                SetDropObjectMesh();
                this._state = HookState.Drop;
                this._pressTime = Time.time;
            }
            else if (this._state == HookState.Drop)
            {
                this._state = HookState.Pull;
                _hookStartPullDist = HookDistanceAtCamInV2();
            }
            else
            {
                this._pull = true;
            }
        }

        private void SetDropObjectMesh()
        {
            var go = this._armsDrawer.Current;
            
            // Skips when nothing is held or when a tool with the same object name was already
            // copied.
            if(go == null || _objectName != null && _objectName == go.name)
            {
                return;
            }

            var mesh = go.GetComponentInChildren<MeshFilter>();

            this._mesh.mesh = mesh.mesh;
            _objectName = go.name;
        }
        
        public float Press()
        {
            this._force = 0;

            if (this._state == HookState.Drop)
            {
                // Gives the charge fraction: with _actionTime 1, holding for 0.5 seconds gives
                // 0.5, and holding for more than a second stays at 1.
                this._force = Mathf.Clamp((Time.time - this._pressTime) / this._actionTime, 0.0f, 1.0f);
            }
            else if (this._state == HookState.Pull)
            {
                // Gives the fraction of the starting distance still left: landing 20 units away
                // and now at 5 gives 0.25; a zero baseline returns 0 instead of dividing.
                this._force = _hookStartPullDist != 0 ? HookDistanceAtCamInV2() / _hookStartPullDist : 0;
            }

            return this._force;
        }

        public void Release()
        {

        }

        public void StopPress()
        {
            this._pull = false;
        }

        /// <summary>
        /// Resets the cycle to None and stops pulling, without hiding the hook or clearing caught
        /// items.
        /// </summary>
        public void HookDefaulState()
        {
            this._state = HookState.None;
            this.StopPress();
        }
    }
}
