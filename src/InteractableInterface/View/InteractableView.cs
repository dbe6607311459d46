using System;
using System.Collections;
using Acme.Gui;
using InteractableInterface.Interfaces;
using InteractableInterface.Models;
using InteractableInterface.StandartView;
using UnityEngine;

namespace InteractableInterface.View
{
    /// <summary>
    /// The root of the interactable tree that InteractableManager reads: the scene's interface (the controls' and
    /// the windows' canvases, the windows "Hud" and "Interface") lies under it, and it marks the element the
    /// tutorial points at: an element that highlights itself is told to, any other gets the pointer.
    /// </summary>
    public class InteractableView : MonoBehaviour, IInteractableWindow
    {
        public const string HudWindow = "Hud";
        public const string InterfaceWindow = "Interface";

        [SerializeField] private InteractableSelecter _selecter;

        private Action _onUpdate;
        private Action _updateState;
        private bool _updating;

        /// <summary>The root's uid is empty: a path starts with the uid of a window under it.</summary>
        public string WindowUid => string.Empty;
        public bool IsActive => gameObject.activeInHierarchy;

        private void Awake()
        {
            // Adopt moves the HUD canvas under this root and gives it a fixed window uid, so paths
            // that start with "Hud" resolve here. A canvas missing from the scene is skipped.
            Adopt(FindObjectOfType<UIHudController>(), HudWindow);
            Adopt(FindObjectOfType<UIHudInterface>(), InterfaceWindow);
            // The pointer starts hidden. Nothing is marked until Select is called.
            _selecter.Deselect();
        }

        private void Adopt(Component canvas, string uid)
        {
            if (canvas == null)
                return;

            // An InteractableWindow already on the canvas is reused. Either way its uid is
            // overwritten.
            var window = canvas.GetComponent<InteractableWindow>();
            if (window == null)
                window = canvas.gameObject.AddComponent<InteractableWindow>();
            window.SetWindowUid(uid);
            // Passing false keeps the canvas's local position, rotation and scale instead of its
            // world ones.
            canvas.transform.SetParent(transform, false);
        }

        public void Listen(Action onUpdate)
        {
            _onUpdate = onUpdate;
        }

        public void Unlisten()
        {
            _onUpdate = null;
            _updateState = null;
        }

        /// <summary>Runs updateState once at the end of the frame, however often it is asked for in it.</summary>
        public void UpdateState(Action updateState)
        {
            _updateState = updateState;
            // The action is replaced even while a run is pending, so the last one requested in a
            // frame is the one that runs.
            if (_updating || !isActiveAndEnabled)
                return;

            _updating = true;
            StartCoroutine(UpdateAtEndOfFrame());
        }

        private IEnumerator UpdateAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            // The flag is cleared before the call, so an UpdateState made from inside the action
            // schedules a further pass.
            _updating = false;
            _updateState?.Invoke();
        }

        /// <summary>Marks the component (none: takes the pointer away).</summary>
        public void Select(ComponentData component, bool isDefault)
        {
            if (component == null)
            {
                _selecter.Deselect();
                return;
            }

            component.IComponent.IsSelected = true;
            // A component with its own highlight draws it itself. Every other component shares the
            // single selecter pointer.
            if (component.IComponent.IsCustomizedSelect)
                component.IComponent.Select();
            else
                _selecter.Select(component.Transform);
        }

        public void Deselect(ComponentData component)
        {
            component.IComponent.IsSelected = false;
            if (component.IComponent.IsCustomizedSelect)
                component.IComponent.Deselect();
            else
                _selecter.Deselect();
        }

        private void OnEnable()
        {
            // Deactivating the object stops the pending coroutine but leaves _updating set.
            // Clearing it lets the next UpdateState start a new one.
            _updating = false;
            _onUpdate?.Invoke();
        }
    }
}
