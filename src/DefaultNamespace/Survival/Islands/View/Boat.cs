/*
 * Moves the boat to a target point with a DOTween tween and, while it is moving, keeps the
 * movement controller's position on the boat. The tween's length comes from distance divided by
 * the injected speed, and the swimming flag set by Swim is cleared when the tween completes or
 * Stop is called.
 */
using DG.Tweening;
using UnityEngine;

namespace DefaultNamespace.Survival.Islands.View
{
    public partial class Boat : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
            public float Speed = 20f;
        }

        [Zenject.Inject] private global::Survival.Controllers.MovementController _movement;
        [Zenject.Inject] private Settings _settings;

        public float Speed => _settings.Speed;

        private bool _isSwim;
        private Vector3 _position;

        public void Swim(Vector3 position, float distance)
        {
            _isSwim = true;
            // Duration is distance over speed: 100 units at the default speed of 20 gives a 5
            // second tween, eased in with a sine curve.
            transform.DOMove(position, distance / Speed).SetEase(Ease.InSine).OnComplete(() =>
            {
                _isSwim = false;
            });
            AccelerationWaterSpeed(true);
            _position = position;
        }

        private void AccelerationWaterSpeed(bool fast)
        {
        }

        public void Stop()
        {
            _isSwim = false;
            // Kills every tween on the transform, so the OnComplete callback of an unfinished swim
            // does not run.
            gameObject.transform.DOKill();
            AccelerationWaterSpeed(false);
        }

        public void Pause()
        {
            gameObject.transform.DOPause();
        }

        public void Resume()
        {
            gameObject.transform.DOPlay();
        }

        private void Update()
        {
            if (!_isSwim)
            {
                return;
            }

            // The controller is placed 0.75 units above the boat each frame, only while a swim is
            // under way.
            _movement.SetPosition(gameObject.transform.position + new Vector3(0,0.75f,0));
        }

        private void OnCollisionStay(Collision other)
        {
            Debug.Log($"collision = {other.collider.name}");
        }

        private void OnTriggerStay(Collider other)
        {
            Debug.Log($"trigger= {other.name}");
        }
    }
}
