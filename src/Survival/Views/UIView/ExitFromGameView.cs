/*
 * Exit confirmation popup built on the two-button popup. Listen wires the inherited close, cancel
 * and ok buttons and then moves the popup to the last sibling so it draws above the others.
 * QuitGame calls Application.Quit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIView
{
    public class UIExitFromGameView : UIPopupWindow2Buttons
    {
        #region Fields

        [SerializeField] private Image _imageCrossPromo;

        #endregion

        public override void Listen(Action onClose, Action onCancel, Action onOk)
        {
            _close.Listen(onClose);
            _cancel.Listen(onCancel);
            _ok.Listen(onOk);

            transform.SetAsLastSibling();
        }

        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
