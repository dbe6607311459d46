/*
 * The pause menu binds volume and sensitivity sliders, a language button and two on/off toggle
 * pairs to caller callbacks. It shows or hides itself by setting the alpha of its canvas groups
 * and then deferring to the base window. Both buttons of a toggle pair fire the same callback; the
 * caller flips its setting and then calls SetVibration or SetGraphics, which leaves only the
 * matching button visible.
 */
using System;
using Acme.Gui.Abstractions;
using Acme.Helpers;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views
{
    public class UIPauseView : AbstractWindowPrefab
    {
        [SerializeField] private Slider _volume, _sensivity;
        [SerializeField] private UISimpleButton _close, _language;
        [SerializeField] private UISimpleButton _vibrationOn, _vibrationOff;
        [SerializeField] private UISimpleButton _graphicsOn, _graphicsOff;
        
        public void Listen(
            Action onClose,
            Action<float> onVolume, Action<float> onSensivity, 
            Action onLanguage, Action onVibrate, Action onGraphics)
        {
            _close.Listen(onClose);
            ListenClose(onClose);
            _volume.ListenChange(onVolume);
            _sensivity.ListenChange(onSensivity);

            _language.Listen(onLanguage);
            
            // Both buttons of a pair raise the same callback: only one is visible at a time, and
            // pressing it just means toggle.
            _vibrationOff.Listen(onVibrate);
            _vibrationOn.Listen(onVibrate);
           
            _graphicsOn.Listen(onGraphics);
            _graphicsOff.Listen(onGraphics);
        }

        public void SetVibration(bool vibrate)
        {
            // Exactly one button of the pair stays active: true shows the on button, false shows
            // the off button.
            if (vibrate)
            {
                _vibrationOn.gameObject.SetActive(true);
                _vibrationOff.gameObject.SetActive(false);
            }
            else
            {
                _vibrationOn.gameObject.SetActive(false);
                _vibrationOff.gameObject.SetActive(true);
            }
        }
      
        public void SetGraphics(bool cellShader)
        {
            // Same pattern as vibration: true shows the on button, false shows the off button.
            if (cellShader)
            {
                _graphicsOn.gameObject.SetActive(true);
                _graphicsOff.gameObject.SetActive(false);
            }
            else
            {
                _graphicsOn.gameObject.SetActive(false);
                _graphicsOff.gameObject.SetActive(true);
            }
        }

        public override void Show(Action listen)
        {
            // Needs a CanvasGroup on this object; without one GetComponent returns null and the
            // alpha assignment throws.
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1;

            // GetComponentsInChildren also returns this object's own group, so that group is set
            // twice; every group is fully visible before base.Show runs.
            CanvasGroup[] canvasGroups = GetComponentsInChildren<CanvasGroup>();
            foreach (var group in canvasGroups)
            {
                group.alpha = 1;
            }
            
            base.Show(listen);
        }

        public override void Hide(Action onComplete)
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;

            // Alpha drops to zero on this object and on every child group before base.Hide is
            // called.
            CanvasGroup[] canvasGroups = GetComponentsInChildren<CanvasGroup>();
            foreach (var group in canvasGroups)
            {
                group.alpha = 0;
            }
            base.Hide(onComplete);
        }

        public override void Unlisten()
        {
            _close.Unlisten();
            // Both sliders drop all their change listeners, not only the ones added in Listen.
            _volume.UnlistenAll();
            _sensivity.UnlistenAll();
            
            _language.Unlisten();

            _vibrationOff.Unlisten();
            _vibrationOn.Unlisten();
            
            _graphicsOn.Unlisten();
            _graphicsOff.Unlisten();
        }

        public void SetSensivity(float value)
        {
            // Slider clamps the assigned value to its own minimum and maximum.
            _sensivity.value = value;
        }

        public void SetVolume(float value)
        {
            _volume.value = value;
        }
    }
}
