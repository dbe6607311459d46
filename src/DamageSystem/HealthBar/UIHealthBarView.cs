/*
 * Instantiates health bar panels from a serialized prefab as children of this panel's transform,
 * each starting inactive so the caller decides when to show it. IsActive reports this panel's own
 * active flag.
 */
using Acme.Gui.Abstractions;
using UnityEngine;

namespace DamageSystem.HealthBar {
    public partial class UIHealthBarView : AbstractPanel {
        [SerializeField] private UIHealthBarPanel _healthBarPrefab;

        public UIHealthBarPanel Create() {
            var elem =  Instantiate(_healthBarPrefab, transform, false);
            elem.gameObject.SetActive(false);
            
            return elem;
        }
        
        public bool IsActive {
            get { return gameObject.activeSelf; }
        }
    }
}
