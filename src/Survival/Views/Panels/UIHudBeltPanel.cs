/*
 * Shows the belt storage in a drag-container display and gives each display cell an
 * InteractableComponentBelt, so belt slots can be picked through the interactable system by a
 * string uid. Initialize stores the storage and binds the display. Awake then reads that storage
 * to create one interactable per cell, so Initialize must run first. Refresh redraws the display,
 * recomputes every uid and fires UpdateInterfaceTree. When an interactable reports a selection,
 * OnSelect forwards a click only if the storage cell marked Selected holds the thing with that
 * uid.
 */
namespace Survival.Views.Panels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Acme.Gui.Abstractions;
    using Containers;
    using Containers.Models;
    using InteractableInterface.Signals;
    using InteractableInterface.StandartView;
    using Survival.Widgets;
    using UnityEngine;
    using Zenject;
    using DG.Tweening;
    
    public partial class UIHudBeltPanel : AbstractPanel
    {
        [SerializeField]
        private UIDragContainerDisplay _belt;

        /// <summary>
        /// Holds one entry per display cell, in the order of _belt._cells, so a list position
        /// equals a storage cell index. RefreshInteractable depends on that match.
        /// </summary>
        private readonly List<InteractableComponentBelt> _interactableList;

        private IStorage _beltStorage;
        
        [Inject]
        private DiContainer _di;

        [Inject]
        private UpdateInterfaceTree _interfaceTree;

        public UIHudBeltPanel()
        {
            this._interactableList = new List<InteractableComponentBelt>();
        }
        private void Awake()
        {
            // The index walks the storage cells in step with the display cells, so storage must
            // have at least as many cells as the display.
            int index = 0;
            foreach (var cell in this._belt._cells)
            {
                var interactableBelt = cell.gameObject.AddComponent<InteractableComponentBelt>();
                var storageCell = this._beltStorage.Cells[index];

                // An occupied slot takes its thing's uid; an empty one takes its position as text,
                // so an empty third slot becomes "2".
                interactableBelt.SetComponentUid(storageCell.Thing == null
                    ? index.ToString() : storageCell.Thing.Uid.Uid);
                interactableBelt.Listen(this.OnSelect);
                this._di.Inject(interactableBelt);

                this._interactableList.Add(interactableBelt);

                index++;
            }
        }

        /// <summary>
        /// A click is replayed only when the selected storage cell holds a thing whose uid equals
        /// the reported uid. Empty slots, which use index uids, never match.
        /// </summary>
        private void OnSelect(string componentUid)
        {
            InteractableComponentBelt interacbaleBelt = 
                this._interactableList.FirstOrDefault(f => f.ComponentUid == componentUid);

            var cell = this._beltStorage.Cells.FirstOrDefault(f => f.Selected);

            if (cell != null && interacbaleBelt != null && cell.Thing != null)
            {
                if (cell.Thing.Uid.Uid == interacbaleBelt.ComponentUid)
                {
                    interacbaleBelt.OnPointerClick(null);
                }
            }            
        }

        public void Listen(Action<int> onBelt)
        {
            this._belt.Listen(onBelt);            
        }

        public override void Unlisten()
        {
            this._belt.Unlisten();
        }

        public void Initialize(IStorage beltStorage)
        {
            this._beltStorage = beltStorage;
            this._belt.Initialize(beltStorage);
        }

        /// <summary>
        /// DOKill stops any running slide so the two tweens don't fight. True moves the panel down
        /// to local Y -500 in 0.5 s; false brings it back to 0 in 0.3 s.
        /// </summary>
        public void OnHideBeltBar(bool state)
        {
            if (transform != null)
            {
                this.transform.DOKill();                
            }

            if (state)
            {
                this.transform.DOLocalMoveY(-500f, 0.5f).SetEase(Ease.InBack);
            }
            else
            {
                this.transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack);
            }
        }

        public void Refresh()
        {
            this._belt.Refresh();
            this.RefreshInteractable();
        }

        /// <summary>
        /// Applies the same uid rule as Awake, after storage contents change. It then fires the
        /// tree update so listeners see the new uids.
        /// </summary>
        private void RefreshInteractable()
        {
            int index = 0;

            foreach (var interactableBelt in this._interactableList)
            {
                var storageCell = this._beltStorage.Cells[index];
                interactableBelt.SetComponentUid(storageCell.Thing == null
                    ? index.ToString() : storageCell.Thing.Uid.Uid);
                
                index++;
            }

            this._interfaceTree.Fire();
        }
    }
}
