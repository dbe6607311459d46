/*
 * Maps scene GameObjects to drop Container data built from the DropContainers model. OpenContainer
 * makes one container current, switches the screen state to the backpack, and opens either the
 * backpack window with a mode string or the dublon chest window, depending on the container type.
 * Destroy drops the mapping and the component, and destroys the object itself only for enemies.
 * The first level unload clears the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Containers.Models;
using LoadLevelManager.Signals;
using Survival.Components;
using Survival.Models;
using Survival.Signals;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Survival.Controllers {
    public partial class DropContainerManager : IInitializable {
        public partial class Transitions{
            /// <summary>
            /// An opener for the backpack window that takes a string, passed as a mode name by
            /// OpenContainer.
            /// </summary>
            public readonly Acme.Gui.Signals.OpenSignal<BackpackManager, string> Backpack;
            public readonly Acme.Gui.Signals.OpenSignal<DublonChestOpenManager> DublonChest;
            
            public Transitions(Acme.Gui.Controllers.WindowsController windows) {
                Backpack = windows.Window<BackpackManager, string>();
                DublonChest = windows.Window<DublonChestOpenManager>();
            }
        }
        
        public partial class Container{
            /// <summary>
            /// The drop list and the break list each become their own Storage with exactly one cell
            /// per list entry.
            /// </summary>
            public Containers.Models.Storage ItemsToDrop;
            public Containers.Models.Storage ItemsToBreak;
            public string Uid;
            public string Icon;
            public string Name;
            public ContainerType Type;
            private readonly Items _items;
            
            public enum ContainerType{
                Enemy,
                StorageOpen,
                StorageClose,
                Dublon
            }

            public Container(List<ItemEntry> itemsToDrop, List<DropContainerModel.ContainerClosed.Ingredient> itemsToBreak, Items items, string uid, string icon, string name, ContainerType type) {
                _items = items;
                Icon = icon;
                Uid = uid;
                Name = name;
                ItemsToDrop = SetStorage(itemsToDrop);
                ItemsToBreak = SetStorage(itemsToBreak);
                Type = type;
            }

            /// <summary>
            /// Each entry goes into its own empty cell through Put, so its quantity equals the
            /// entry count and its durability starts at the item's full value. A uid repeated in
            /// the list takes separate cells.
            /// </summary>
            private Containers.Models.Storage SetStorage(List<ItemEntry> items) {
                var storage = new Containers.Models.Storage(new Containers.Models.Storage.Settings {
                    Size = items.Count,
                });
                for (int i = 0; i < items.Count; i++) {
                    storage.Cells[i].Put(_items.Get(items[i].Uid), items[i].Count);
                }

                return storage;
            }
            
            /// <summary>
            /// Same as the overload above, but items are looked up by each ingredient's Name.
            /// </summary>
            private Containers.Models.Storage SetStorage(List<DropContainerModel.ContainerClosed.Ingredient> items) {
                var storage = new Containers.Models.Storage(new Containers.Models.Storage.Settings {
                    Size = items.Count,
                });
                for (int i = 0; i < items.Count; i++) {
                    storage.Cells[i].Put(_items.Get(items[i].Name), items[i].Count);
                }

                return storage;
            }
        }

        private readonly Transitions _transitions;
        private readonly ScreenStateChange _stateChange;
        private readonly UnloadLevel _unloadLevel;
        private readonly Items _items;
        private readonly Models.DropContainers _dropContainers;
        /// <summary>
        /// One container per scene object. Registering the same object twice makes Dictionary.Add
        /// throw.
        /// </summary>
        private readonly Dictionary<GameObject, Container> _containers;
        private Container _current;

        public DropContainerManager(Transitions transitions, Items items, Models.DropContainers dropContainers, 
            UnloadLevel unloadLevel, ScreenStateChange stateChange) {
            _containers = new Dictionary<GameObject, Container>();
            
            _transitions = transitions;
            _stateChange = stateChange;
            _items = items;
            _dropContainers = dropContainers;
            _unloadLevel = unloadLevel;
            // Listens once at construction, and OnUnloadLevel unsubscribes, so only the first
            // unload clears the map.
            _unloadLevel.Listen(OnUnloadLevel);
        }

        public Container Current{
            get{ return _current; }
        }

        /// <summary>
        /// An unregistered object throws KeyNotFoundException. The screen state changes before the
        /// window opens, and Enemy and StorageOpen share the "DropContainer" mode.
        /// </summary>
        public void OpenContainer(GameObject go) {
            _current = _containers[go];
            _stateChange.Fire(ScreenState.Backpack);
            switch (_current.Type) {
                case Container.ContainerType.Enemy:
                case Container.ContainerType.StorageOpen:
                    _transitions.Backpack.Fire("DropContainer");
                    break;
                case Container.ContainerType.StorageClose:
                    _transitions.Backpack.Fire("DropContainerClosed");
                    break;
                case Container.ContainerType.Dublon:
                    _transitions.DublonChest.Fire();
                    break;
            }
        }

        /// <summary>
        /// Finds the object by a reverse search on container reference. When no entry matches, the
        /// default key is null and nothing happens. A non-enemy object stays in the scene and loses
        /// only its DropContainerComponent.
        /// </summary>
        public void Destroy(Container container) {
            var go = _containers.FirstOrDefault(kvp => kvp.Value == container).Key;
            if (go == null) {
                return;
            }
            _containers.Remove(go);
            UnityEngine.Object.Destroy(go.GetComponent<DropContainerComponent>());
            if (go.CompareTag("Enemy")) {
                UnityEngine.Object.Destroy(go);
            }
        }

        /// <summary>
        /// _current is not cleared afterwards, so Current still returns the removed container.
        /// </summary>
        public void DestroyCurrent(){
            Destroy(_current);
        }

        /// <summary>
        /// Only the type changes, so the next OpenContainer uses the "DropContainer" mode.
        /// ItemsToBreak is left as it is.
        /// </summary>
        public void Break(Container container) {
            container.Type = Container.ContainerType.StorageOpen;
        }

        /// <summary>
        /// An object without a DropContainerComponent is logged and not registered.
        /// </summary>
        public void CreateContainer(GameObject go) {
            var cont = go.GetComponent<DropContainerComponent>();
            if (cont == null) {
                Debug.LogError("Нет компонента на объекте!");
                return ;
            }

            CreateContainer(cont);
        }
        
        /// <summary>
        /// The model is looked up by the component's uid, while the container type comes from the
        /// component, not the model.
        /// </summary>
        public void CreateContainer(DropContainerComponent cont) {
                var model = _dropContainers.Get(cont.Uid);
                var items = model.OpenedContainer.GetEntries();
                var breakItems = model.ClosedContainer.Items;
                var container = new Container(items, breakItems, _items, cont.Uid, model.OpenedContainer.Icon, model.Name, cont.Type);
                _containers.Add(cont.gameObject, container);
        }

        public void Initialize() {
        }

        /// <summary>
        /// Drops every registration and stops listening for later unloads.
        /// </summary>
        private void OnUnloadLevel() {
            _containers.Clear();
            _unloadLevel.Unlisten(OnUnloadLevel);
        }
    }
}
