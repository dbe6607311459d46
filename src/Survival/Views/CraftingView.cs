/*
 * Crafting window shell: Listen wires one close callback, AttachRecipes and AttachInfo parent
 * panels under the main and secondary anchors, and DetachPanel leaves the detaching to the panel
 * itself.
 */
using System;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Survival.Widgets.UI.Button;
using UnityEngine;

namespace Survival.Views
{
    public partial class UICraftingView : AbstractWindowPrefab
    {
        [SerializeField] private UISimpleButton _close;
        [SerializeField] private Transform _main;
        [SerializeField] private Transform _secondary;

        /// <summary>
        /// The callback is registered on the close button and on the base window's own close
        /// handling.
        /// </summary>
        public void Listen(Action onClose)
        {
            _close.Listen(onClose);
            ListenClose(onClose);
        }

        public override void Unlisten()
        {
            _close.Unlisten();
        }

        public void AttachRecipes(IPanel panel)
        {
            panel.Attach(_main);
        }

        public void AttachInfo(IPanel panel)
        {
            panel.Attach(_secondary);
        }

        public void DetachPanel(IPanel panel)
        {
            panel.Detach();
        }
    }
}
