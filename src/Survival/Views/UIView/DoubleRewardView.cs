/*
 * Reward window with a video button, several close buttons and several container displays that all
 * show the same contents. SetInventory binds every display to one storage, and FillContainers
 * copies a storage's icons and quantities straight into each display's cells. ClearContainers
 * empties every cell, and Refresh redraws each display.
 */
using Acme.Gui.Abstractions;
using Containers.Models;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using System;
using Containers;

namespace Survival.Views.UIView
{
    public partial class UIDoubleRewardView : AbstractWindowPrefab
    {
        [UnityEngine.SerializeField] private UISimpleButton _videoButton;
        [UnityEngine.SerializeField] private UISimpleButton[] _closeButtons;
        [UnityEngine.SerializeField] private UIDragContainerDisplay[] _containers;

        public void Listen(
            Action onVideo,
            Action onClose)
        {
            _videoButton.Listen(onVideo);
            foreach (var button in _closeButtons)
            {
                button.Listen(onClose);
            }
        }

        /// <summary>
        /// Releases exactly the buttons wired in Listen.
        /// </summary>
        public override void Unlisten()
        {
            _videoButton.Unlisten();
            foreach (var button in _closeButtons)
            {
                button.Unlisten();
            }
        }

        public void SetInventory(IStorage storage)
        {
            foreach (var c in _containers)
            {
                c.Initialize(storage);
            }
        }
        
        /// <summary>
        /// Writes by index, so each display needs at least as many cells as the storage. Every
        /// storage cell also needs a Thing, because its Icon is read without a check.
        /// </summary>
        public void FillContainers(Storage storage)
        {
            var cells = storage.Cells;
            foreach (var c in _containers)
            {
                for (var i = 0; i < cells.Length; i++)
                {
                    // The zero third argument matches the station panel's cell refresh.
                    c.Cells[i].Set(cells[i].Thing.Icon, cells[i].Quantity.ToString(), 0.0f);
                }
            }
        }

        public void ClearContainers()
        {
            foreach (var c in _containers)
            {
                foreach (var item in c.Cells)
                {
                    item.Clear();
                }
            }
        }

        public void Refresh()
        {
            foreach (var c in _containers)
            {
                c.Refresh();
            }
        }
    }
}
