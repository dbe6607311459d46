using Other.Enums;
using UnityEngine;

namespace Other
{
    public partial class NightLight : MonoBehaviour
    {
        private void Start()
        {
            if(_observerManager == null) return;
            _isDay = _observerManager.GetObserver<DayState>("Day");
            _isDay.Update += IsDayOnUpdate;
            
            IsDayOnUpdate(_isDay.Value);
        }

        protected virtual void IsDayOnUpdate(DayState state)
        {
            gameObject.SetActive(state == DayState.Night);
        }

        private void OnDestroy()
        {
            if(_isDay != null)
                _isDay.Update -= IsDayOnUpdate;
        }
        
    }
}
