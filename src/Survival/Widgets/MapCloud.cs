/*
 * Moves a cloud along local Z in a linear loop and restarts the motion each time the object is
 * enabled.
 */
using DG.Tweening;
using UnityEngine;

namespace Survival.Widgets
{
    public partial class MapCloud : MonoBehaviour
    {
        [SerializeField] private float _length;
        [SerializeField] private float _duration;
        private float _zStart;

        public void OnEnable()
        {
            // Rewinding before the kill returns Z to the start of the old tween, so e.g. start 0
            // with length 10 keeps looping 0 to 10.
            transform.DORewind();
            transform.DOKill();
            var local = transform.localPosition;
            _zStart = local.z;
            transform.localPosition = local;

            transform.DOLocalMoveZ(_zStart + _length, _duration).SetEase(Ease.Linear).SetLoops(9999);
        }
    }
}
