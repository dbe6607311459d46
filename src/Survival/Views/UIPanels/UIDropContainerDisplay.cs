/*
 * Builds a pooled set of drop container cell widgets, one per storage slot, and fills them by
 * index.
 */
using System;
using System.Linq;
using Acme.Helpers;
using Survival.Widgets;
using UnityEngine;
using Zenject;

namespace Survival.Views.UIPanels
{
    public partial class UIDropContainerDisplay : MonoBehaviour
    {
        [SerializeField] private UIDropContainerCell _prefab;
        [Inject] private DiContainer _di;
        private Transform _container;

        public System.Collections.Generic.List<UIDropContainerCell> Cells { get; } = new System.Collections.Generic.List<UIDropContainerCell>();

        public void Initialize(Containers.IStorage storage)
        {
            _container = transform;
            Build(storage.Length);
        }

        private void Build(int count)
        {
            // Every pooled cell goes through Deactivate before count cells are taken, cleared and
            // activated again.
            foreach (var cell in Cells)
                cell.Deactivate();

            for (var i = 0; i < count; i++)
            {
                UIDropContainerCell cell = Get();
                cell.Clear();
                cell.Activate();
            }
        }

        /// <summary>
        /// Reuses the first cell whose GameObject is inactive, else instantiates the prefab under
        /// this transform and runs Zenject injection on it.
        /// </summary>
        private UIDropContainerCell Get() =>
            Cells.FirstOrDefault(x => !x.gameObject.activeSelf) ?? Create();

        private UIDropContainerCell Create()
        {
            UIDropContainerCell cell = UnityEngine.Object.Instantiate(_prefab, _container, false);
            _di.InjectGameObject(cell.gameObject);
            Cells.Add(cell);
            return cell;
        }

        public void Refresh(int number, Sprite sprite, int count, string name, Color color)
        {
            // number indexes the whole pool, so it must be below the number of cells created.
            Cells[number].Set(sprite, count, name, color);
        }
    }
}
