/*
 * Side panel of the map with settings and back buttons, a message animator and a row of social
 * buttons. Construct instantiates one social button per settings entry under the container. Listen
 * must follow Construct, because it subscribes only the buttons built so far. Unlisten removes all
 * listeners from the settings and back buttons and unsubscribes every social button.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Map
{
    public partial class SidePanel : AbstractPanel
    {
        [SerializeField] private Button _settings;
        [SerializeField] private Button _back;
        [SerializeField] private Animator _message;
        [SerializeField] private SocialButton _prefab;
        [SerializeField] private Transform _container;
        private readonly List<SocialButton> _socials;

        public SidePanel()
        {
            // The list exists from construction, so Construct can add to it before any Unity
            // callback runs.
            _socials = new List<SocialButton>();
        }

        public void Construct(List<SocialButton.Settings> list)
        {
            foreach (var settings in list)
            {
                var social = Instantiate(_prefab, _container, false);
                social.Set(settings);
                _socials.Add(social);
            }
        }

        public void Listen(Action onSettings, Action onBack, Action<SocialButton.Settings> onSocial)
        {
            _settings.onClick.AddListener(onSettings.Invoke);
            _back.onClick.AddListener(onBack.Invoke);

            foreach (var social in _socials)
            {
                social.Listen(onSocial);
            }
        }

        public override void Unlisten()
        {
            _settings.onClick.RemoveAllListeners();
            _back.onClick.RemoveAllListeners();
            
            foreach (var social in _socials)
            {
                social.Unlisten();
            }
        }

        public void Message()
        {
            // Disabling the animator stops the message animation.
            _message.enabled = false;
        }

        public void SetBack(bool value)
        {
            _back.gameObject.SetActive(value);
        }
    }
}
