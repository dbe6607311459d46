/*
 * Shows a screen-space panel for each registered Marker and repositions it every other frame.
 * OnCreate instantiates and wires a panel from the template, and OnRemove destroys it. Both keep
 * the _markers list and the uid-keyed _objects map in step, and both schedule a single
 * end-of-frame UpdateInterfaceTree signal. LateUpdate hides or draws each marker by distance.
 * DrawMarker places a marker at its projected point when it is in front of the camera, or mirrors
 * it into the inset screen area when it is behind. Pausing hides every panel and stops the
 * per-frame work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using Installers;
using InteractableInterface.Signals;
using InteractableInterface.StandartView;
using Markers.Models;
using Survival.Views.Panels;
using Survival.Widgets.UI.Button;
using UnityEngine;
using Zenject;

namespace Markers
{
    public partial class UIHudMarkerView : AbstractPanel
    {
        [Inject] private UiPointer _uiPointer;
        [Inject] private UpdateInterfaceTree _updateInterfaceTree;
        [Inject] private Pause _pause;

        [SerializeField] private UIMarkerPanel _marker;

        private Dictionary<string, UIMarkerPanel> _objects;
        private Coroutine _routineWaitUpdate;
        private Transform _player;

        private List<Marker> _markers;
        private Vector3 _lookDirection;
        private Vector3 _uiDirection;
        private Vector3 _screenPosition;
        private Vector3 _screenMax;
        private Vector3 _screenMin;
        private float _vectorLenght;
        private float _circleRad;
        private float _dot;

        private bool _update;
        private Camera _cam;
        private bool _updateTree;

        private bool _isPause;

        public UIHudMarkerView()
        {
            _markers = new List<Marker>();
            _objects = new Dictionary<string, UIMarkerPanel>();
        }

        // Use this for initialization
        private void Start()
        {
            _cam = Camera.main;
            _player = _cam.transform;
            // _screenMin and _screenMax bound the area a behind-camera marker may use, inset by
            // half the panel size. Example at 1920x1080 with Size 64: the centre is (960,540), the
            // max is (1888,1048) and the min is (32,32).
            var size = _marker.Size / 2f;
            _screenMax = _uiPointer.UiPosition + new Vector3(_uiPointer.UiPosition.x - size,
                                   _uiPointer.UiPosition.y - size, 0);
            _screenMin = _uiPointer.UiPosition - new Vector3(_uiPointer.UiPosition.x - size,
                                   _uiPointer.UiPosition.y - size, 0);

            // This is the squared distance from the centre to the max corner. DrawMarker compares
            // squared lengths against it.
            _circleRad = (_screenMax - _uiPointer.UiPosition).sqrMagnitude;
            
            // Applies a refresh that OnCreate requested while the view was inactive.
            if (_updateTree)
            {
                UpdateTree();
                _updateTree = false;
            }

            _pause.Listen(Pause);
            // When the panel sits beyond index 2, it moves two places earlier among its siblings
            // and so renders beneath the siblings it passes.
            var index = transform.GetSiblingIndex();
            if (index > 2) transform.SetSiblingIndex(index - 2);
        }

        public void OnCreate(Marker marker)
        {
            // A marker already in the list is ignored. A different Marker with an existing Uid
            // makes _objects.Add throw.
            if (_markers.Contains(marker)) return;

            var markerPanel = Instantiate(_marker, transform, false);
            var interactable = markerPanel.transform.GetComponent<InteractableComponentMarker>();
            interactable.SetComponentUid(marker);

            if (!string.IsNullOrEmpty(marker.Icon))
                markerPanel.SetIcon(marker.Icon);
            
            if (!string.IsNullOrEmpty(marker.NewRomb))
                markerPanel.SetRomb(marker.NewRomb);
                
            markerPanel.SetColor(marker.IconColor, marker.CircleColor);

            if (interactable != null && marker.IsPulse)
            {
                interactable.Select();
                interactable.IsAlwaysSelect = marker.IsAlwaysSelect;
            }

            if (marker.OnClick != null)
            {
                markerPanel.GetComponent<UISimpleButton>().Listen(marker.OnClick);
            }
            
            if (marker.OnClickWithUID != null)
            {
                markerPanel.GetComponent<UISimpleButton>().Listen(marker.OnClickWithUID, marker.Uid);
            }

            if (marker.WithArrow) markerPanel.CreateArrow(marker.Position);

            _objects.Add(marker.Uid, markerPanel);
            _markers.Add(marker);

            // StartCoroutine needs an active object, so an inactive view defers the refresh to
            // Start.
            if (gameObject.activeInHierarchy) UpdateTree();
            else _updateTree = true;
        }

        public void ChangeMarker(string uid, string newRomb)
        {
            UIMarkerPanel markerPanel;
            // The first lookup only feeds the log line, and the second decides whether the romb
            // changes.
            Debug.Log("нашли ли маркер=" + _objects.TryGetValue(uid, out markerPanel));
            
            if (!_objects.TryGetValue(uid, out markerPanel))
            {
                return;
            }
            
            markerPanel.SetRomb(newRomb);
        }

        private void UpdateTree()
        {
            // At most one refresh is pending at a time, so further requests in the same frame
            // share the running coroutine.
            if (_routineWaitUpdate != null) return;
            _routineWaitUpdate = StartCoroutine(UpdateInteractableTree());
        }

        public void OnRemove(Marker marker)
        {
            if (!_markers.Contains(marker)) return;
            _markers.Remove(marker);
            // A destroyed panel compares equal to null in Unity. In that case the uid entry stays
            // in _objects and no refresh is scheduled.
            if (_objects[marker.Uid] == null) return;
            _objects[marker.Uid].Destroy();
            _objects.Remove(marker.Uid);
            if (_routineWaitUpdate != null) return;
            _routineWaitUpdate = StartCoroutine(UpdateInteractableTree());
        }

        IEnumerator UpdateInteractableTree()
        {
            // Waiting for the end of the frame lets several additions and removals in one frame
            // produce a single UpdateInterfaceTree signal.
            yield return new WaitForEndOfFrame();
            _updateInterfaceTree.Fire();
            _routineWaitUpdate = null;
        }

        public void LateUpdate()
        {
            if (_isPause) return;

            // Toggling this flag means markers are repositioned only on every second LateUpdate.
            _update = !_update;
            if (!_update) return;

            foreach (var marker in _markers)
            {
                var distance = Vector3.Distance(_player.position, marker.Position);
                if (!marker.Less)
                {
                    if (distance < marker.DrawDistance)
                        DisableMarker(marker.Uid);
                    else
                        DrawMarker(marker);
                }
                else
                {
                    if (distance > marker.DrawDistance)
                        DisableMarker(marker.Uid);
                    else
                        DrawMarker(marker);
                }
            }
        }

        public void Pause(bool pause)
        {
            _isPause = pause;
            foreach (var marker in _markers)
            {
                if (pause)
                    DisableMarker(marker.Uid);
                else
                    DrawMarker(marker);
            }
        }

        private void DisableMarker(string uid)
        {
            // This is a Unity-null check for a destroyed view. An unknown uid still throws from
            // the dictionary indexer.
            if (this == null) return;
            var markerPanel = _objects[uid];
            if (markerPanel == null) return;
            if (markerPanel.gameObject.activeSelf)
                markerPanel.Deactivate();
        }

        private void DrawMarker(Marker marker)
        {
            if (marker == null) return;
            var markerPanel = _objects[marker.Uid];
            if (markerPanel == null || markerPanel.gameObject == null) return;
            if (!markerPanel.gameObject.activeSelf)
                markerPanel.Activate();

            _screenPosition = _uiPointer.WorldToScreenPoint(marker.Position);

            _lookDirection = marker.Position - _player.transform.position;
            // A positive dot means the marker lies in front of the camera, and its projected point
            // is then used directly.
            _dot = Vector3.Dot(_player.forward, _lookDirection.normalized);

            if (_dot > 0)
            {
                _objects[marker.Uid].Activate();
                _objects[marker.Uid].SetPosition(_screenPosition);
                if (marker.Scale != 1f)
                {
                    _objects[marker.Uid].Scale(marker.Scale);
                }
            }
            else if (_dot < 0 && marker.IsAlwaysVisible)
            {
                // Behind the camera the projection is mirrored, so the offset from the screen
                // centre is flipped. When its squared length is below _circleRad, the offset is
                // also stretched by _circleRad divided by that squared length: a quarter of
                // _circleRad gives a factor of 4. The result is then clamped to the inset area.
                _uiDirection = _screenPosition - _uiPointer.UiPosition;
                _uiDirection.z = 0;
                _vectorLenght = _uiDirection.sqrMagnitude > _circleRad ? 1 : _circleRad / _uiDirection.sqrMagnitude;
                _screenPosition = _uiPointer.UiPosition - _uiDirection * _vectorLenght;

                _screenPosition = UiPointer.ClampVector(_screenPosition, _screenMin, _screenMax);
                _objects[marker.Uid].Activate();
                _objects[marker.Uid].SetPosition(_screenPosition);
            }
            else
            {
                // Markers exactly side-on, or behind the camera and not always visible, are
                // hidden.
                _objects[marker.Uid].Deactivate();
            }
        }
    }
}
