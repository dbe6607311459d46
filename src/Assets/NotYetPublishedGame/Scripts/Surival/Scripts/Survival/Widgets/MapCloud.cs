using DG.Tweening;
using UnityEngine;
using Damage.Views;

namespace Survival.Widgets
{
    public partial class MapCloud : MonoBehaviour
    {
        public void OnEnable()
        {
            transform.DOKill(true);         
            var local = transform.localPosition;
            _zStart = local.z;
            transform.localPosition = local;

            transform.DOLocalMoveZ(_zStart + _length, _duration).SetEase(Ease.Linear).SetLoops(9999);
        }
    }
}
