using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace InteractableDescription.Views.Helpers {
    public partial class QuestStep : MonoBehaviour {

        public void Set( string text, bool done) {
            _toggle.isOn = done;
            _text.text = text;
        }
    }
}
