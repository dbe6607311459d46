/*
 * Shows one quest step as a line of text with a toggle whose checked state marks the step as done.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace InteractableDescription.Views.Helpers {
    public partial class QuestStep : MonoBehaviour {
        [SerializeField] private Toggle _toggle;
        [SerializeField] private TextMeshProUGUI _text;


        public void Set( string text, bool done) {
            _toggle.isOn = done;
            _text.text = text;
        }
    }
}
