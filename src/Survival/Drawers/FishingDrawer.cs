/*
 * Simulates a cast fishing float. Drop places it at the rod with a forward velocity, and Update
 * then moves it under gravity each frame while drawing a line from the rod to the float. Each step
 * is checked with a raycast from the previous position to the new one. A hit on a collider tagged
 * Water calls the collide callback and any other hit calls the miss callback, so Listen must set
 * both before Drop. Hits on layer 29 are ignored.
 */
using System;
using Survival.Components.Tags;
using UnityEngine;

namespace Survival.Drawers
{
    public partial class FishingDrawer : MonoBehaviour
    {
        [SerializeField] private LineRenderer _line;
        [SerializeField] private float _speed = 10f;
        [SerializeField] private float _gravity = 9.8f;

        private Transform _startPosition;
        private Transform _camera;

        private bool _flying;
        private Vector3 _position;
        private Vector3 _previous;
        private Vector3 _velocity;
        private RaycastHit _hit;

        private Action _onCollide;
        private Action _onMiss;

        private void Start()
        {
            // Finds the rod through its tag component, then hides the float until Drop activates
            // it.
            this._startPosition = FindObjectOfType<FishingRodTag>().transform;
            this._camera = Camera.main.transform;

            this.gameObject.SetActive(false);
        }

        private void Update()
        {
            this._line.SetPosition(0, this._startPosition.position);

            this._line.SetPosition(1, this.transform.position);

            if (this._flying)
            {
                this._position += this._velocity * Time.deltaTime;

                Vector3 dir = this._position - this._previous;

                var magnitude = dir.magnitude;
                // Normalising dir makes the raycast length equal to the distance moved in this
                // frame.
                dir /= magnitude;

                if (magnitude > 0 &&
                    Physics.Raycast(this._previous, dir, out _hit, magnitude) &&
                       _hit.collider.gameObject.layer != 29)
                {
                    this._flying = false;
                    this._position = this._hit.point;
                    this.transform.position = this._hit.point;

                    if (this._hit.collider.CompareTag("Water"))
                    {
                        this._onCollide.Invoke();
                    }
                    else
                    {
                        this._onMiss.Invoke();
                    }
                }

                // After a hit, _previous and the transform both end up at the hit point, so the
                // float stays there while _flying is false.
                this._previous = this.transform.position;

                this.transform.position = this._position;

                this._velocity.y -= this._gravity * Time.deltaTime;

                this.transform.rotation = Quaternion.LookRotation(dir);
            }
        }

        /// <summary>
        /// Бросок удочки(сделать поплавок активным, задать позиции, скорости и т.д.) 
        /// </summary>
        public void Drop()
        {
            this._line.positionCount = 2;
            this.transform.position = this._startPosition.transform.position;
            this.transform.rotation = this._camera.transform.rotation;
            this.gameObject.SetActive(true);
            this._position = this.transform.position;
            this._previous = this._position;

            // The transform has just taken the camera rotation, so the local vector of length 0.5
            // points where the camera looks; with _speed 10 the float starts at 5 units per
            // second.
            this._velocity = this._speed * this.transform.TransformDirection(new Vector3(0, 0, 0.5f));

            this._flying = true;
        }

        /// <summary>
        /// Вытассовать поплавок из рук игрока
        /// </summary>
        public void Disable()
        {
            // Zeroing both line points keeps an old line from showing when the float is activated
            // again.
            this.gameObject.SetActive(false);
            this._line.SetPosition(0, Vector3.zero);
            this._line.SetPosition(1, Vector3.zero);
        }

        public void Listen(Action onCollide, Action onMiss)
        {
            this._onCollide = onCollide;
            this._onMiss = onMiss;
        }

        public void Unlisten()
        {
            this._onCollide = null;
            this._onMiss = null;
        }

    }
}
