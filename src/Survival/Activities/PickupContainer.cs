/*
 * Opens an enemy's drop container in front of the player. IsActual casts for a
 * DropContainerComponent using the configured distance and layer mask, and the result sets both
 * the check flag and the target. Act logs the container's instance ID, opens it through the
 * DropContainerManager and then fires the pickup signal with the same component.
 */
using Survival.Components;
using Survival.Signals;
using Survival.Windows;
using UnityEngine;

namespace Survival.Activities
{
	public partial class PickupContainer : IActivity
	{
		[System.Serializable]
		public class Settings
		{
			public LayerMask RayCastLayer;
			/// <summary>
			/// The default reach is 2 units unless the serialized settings override it.
			/// </summary>
			public float     Distance = 2f;
		}
		
		private readonly Settings      _settings;
		private readonly Helpers.Caster        _caster;
		private readonly OpenDropContainer _open;
		private readonly Controllers.DropContainerManager _dropContainer;
		private readonly Installers.OnPickupDropContainer _onPickupDropContainer;

		private DropContainerComponent _current;

		private bool _isCheck;

		public PickupContainer(Settings settings, Helpers.Caster caster, Controllers.DropContainerManager dropContainer,
			OpenDropContainer open, Installers.OnPickupDropContainer onPickupDropContainer)
		{
			_settings = settings;
			_caster = caster;
			_open = open;
			_onPickupDropContainer = onPickupDropContainer;
			_dropContainer = dropContainer;
		}

		public string Icon { get{ return "function_icon_06"; } }

		public int Priority
		{
			get { return 598; }
		}

		public bool IsActual(ScreenState state)
		{
			if (state != ScreenState.Default)
			{
				return false;
			}
			// This uses Cast, not the SphereCast that Pickup uses.
			_current = _caster.Cast<DropContainerComponent>(_settings.Distance, _settings.RayCastLayer);
			_isCheck = _current != null;
			return _isCheck;
		}

		public void Act()
		{
			Debug.Log(string.Format("pickup drop container of enemy with InstanceID ---{0}---", _current.gameObject.GetInstanceID()));
			// The container is opened before the pickup signal is fired.
			_dropContainer.OpenContainer(_current.gameObject);
            _onPickupDropContainer.Fire(_current);
		}

		public bool Check()
		{
			return _isCheck;
		}
	}
}
