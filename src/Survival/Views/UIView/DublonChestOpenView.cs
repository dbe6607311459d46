/*
 * Chest-opening window: Listen wires every close button to one callback and the video button to
 * another, SetText writes the message, and Unlisten releases the close buttons.
 */
using Acme.Gui.Abstractions;
using Survival.Widgets.UI.Button;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIView
{
    public partial class UIDublonChestOpenView : AbstractWindowPrefab
    {
        [SerializeField] Text _text = null;
        /// <summary>
        /// Several buttons can close the window, and each gets the same callback.
        /// </summary>
        [SerializeField] UISimpleButton[] _close;
        [SerializeField] UISimpleButton _video;

        #region Listen

        public void Listen(
            Action onClose,
            Action onVideo)
        {
            foreach (var button in _close)
            {
                button.Listen(onClose);
            }
            _video.Listen(onVideo);
        }

        public void SetText(string text)
        {
            _text.text = text;
        }

        public override void Unlisten()
        {
            foreach (var button in _close)
            {
                button.Unlisten();
            }
        }

        #endregion
    }
}
