/*
 * Base panel for a map location that exposes a fixed uid, the marker sprite and the world position
 * of its prefab transform. SetState drives the canvas animator's IsEnabled flag. The default
 * Listen does nothing, and the location subclasses override it to subscribe their button.
 */
using System;
using Acme.Gui.Abstractions;
using Survival.Map;
using Survival.Widgets.UI.Button;
using UnityEngine;

namespace Survival.Map
{
    public abstract partial class LocationView : AbstractPanel
    {
        public Sprite MarkerSprite => _markerSprite;
        public abstract string Uid { get; }
        
        [SerializeField] 
        private Sprite _markerSprite;
        [SerializeField]
        private Animator _canvasAnimator;
        [SerializeField]
        private Transform _prefab;
        [SerializeField]
        protected UIWorldButton _button;

        public Vector3 GetPosition()
        {
			return _prefab.position;
        }

		public virtual void Listen(Action action)
		{

		}
		
		public void SetState(bool state)
		{
			_canvasAnimator.SetBool("IsEnabled", state);
		}
    } 
}
