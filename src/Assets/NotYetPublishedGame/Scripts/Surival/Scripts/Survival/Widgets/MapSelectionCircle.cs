using DG.Tweening;
using UnityEngine;
using Damage.Views;

namespace Survival.Widgets
{
    public partial class MapSelectionCircle : MonoBehaviour
    {
        public void OnEnable()
        {
            transform.DOKill();         
            transform.localScale = new Vector3(_scale, _scale, _scale);
            transform.DOScale(1.0f, _duration).SetEase(_animation).SetLoops(9999);
        }
    }
}
