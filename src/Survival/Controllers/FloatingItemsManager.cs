/*
 * Moves spawned floating items along negative z each frame and retires them. Each object from
 * PickableSpawner gets a FloatingItemComponent, which is added if missing. The item is then
 * initialised, marked as floating and added to the list. Tick does nothing while paused; otherwise
 * it shifts floating items and tweens them down over foundation and back up elsewhere. It also
 * collects items that are past the distance limit or inactive, then drops and deactivates them
 * after the loop.
 */
using System.Collections.Generic;
using DG.Tweening;
using Survival.Components;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
    public partial class FloatingItemsManager : ITickable
    {
        private readonly Settings _settings;
        private readonly List<FloatingItemComponent> _items;
        /// <summary>
        /// Removals are buffered here because _items cannot change while Tick enumerates it.
        /// </summary>
        private readonly List<FloatingItemComponent> _remove;
        private readonly PickableSpawner _spawner;
        private readonly Installers.Pause _onPause;
        private bool _isPause;

        public FloatingItemsManager(Settings settings, PickableSpawner spawner, Installers.Pause onPause)
        {
            _settings = settings;
            _items = new List<FloatingItemComponent>();
            _remove = new List<FloatingItemComponent>();
            _spawner = spawner;
            _onPause = onPause;

            _spawner.Listen(OnSpawn);
            _onPause.Listen(OnPause);
        }

        private void OnPause(bool onPause)
        {
            _isPause = onPause;
            foreach (var floatingItemComponent in _items)
            {
                floatingItemComponent.DoPause(onPause);
            }
        }

        private void OnSpawn(GameObject instance)
        {
            var floatingItem = instance.GetComponent<FloatingItemComponent>();
            if (floatingItem == null)
                floatingItem = instance.AddComponent<FloatingItemComponent>();
            _items.Add(floatingItem);
            floatingItem.Init();
            floatingItem.IsFloating = true;
        }

        public bool IsPaused
        {
            get { return true; }
        }

        public void Tick()
        {
            if (!_isPause)
            {
                // Speed is a vector, so dt is a per-frame offset. With the default of (0, 0, 1)
                // and 0.02 s per frame, each tick subtracts 0.02 from z.
                var dt = _settings.Speed * Time.deltaTime;

                foreach (var item in _items)
                {
                    // Null items are skipped but stay in the list.
                    if (item == null)
                    {
                        continue;
                    }

                    var position = item.Position;

                    // With the default Distance of 80, an item is retired once its z drops below
                    // -80.
                    if (position.z < -_settings.Distance || !item.IsActive)
                    {
                        _remove.Add(item);
                    }
                    else if (item.IsFloating)
                    {
                        item.Position = position - dt;

                        // The tween targets local y -0.6 over 5 seconds when foundation is found
                        // ahead, and 0 otherwise. The test uses the position from before this
                        // tick's shift.
                        if (IsDeep(position))
                            item.transform.DOLocalMoveY(-0.6f, 5);
                        else
                            item.transform.DOLocalMoveY(0f, 5);
                    }
                }

                foreach (var item in _remove)
                {
                    _items.Remove(item);

                    if(item.gameObject != null)
                        item.gameObject.SetActive(false);
                }

                _remove.Clear();
            }
        }

        private bool IsDeep(Vector3 position)
        {
            // Checks a sphere of radius 1, placed 25 units ahead in +z, against the Foundation
            // layer only.
            LayerMask layerMask = LayerMask.GetMask("Foundation");
            var hitColliders = Physics.OverlapSphere(position + new Vector3(0,0,25) , 1f, layerMask);

            return hitColliders.Length > 0;
        }

        [System.Serializable]
        public class Settings
        {
            public Vector3 Speed = new Vector3(0, 0, 1);
            public float Distance = 80f;
        }
    }
}
