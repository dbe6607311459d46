/*
 * Shows its object only at night by following the observer named "Day" from the observer manager.
 * The current value is applied at Start and again on each update. Subclasses override
 * IsDayOnUpdate to react in another way.
 */
using Observer;
using Observer.Interfaces;
using Other.Enums;
using UnityEngine;
using Zenject;

namespace Other
{
    public partial class NightLight : MonoBehaviour
    {
        [Inject] private ObserverManager _observerManager;
        private IObserver<DayState> _isDay;

        private void Start()
        {
            // Without an injected manager, nothing is subscribed and the object keeps its scene
            // state.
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
