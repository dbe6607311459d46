/*
 * Opens a station the player is looking at. IsActual casts for a UIStationComponent within the
 * configured distance and layer mask, and Act fires OpenStation with the component it found.
 */
using Survival.Components;
using Survival.Signals;
using Survival.Windows;

namespace Survival.Activities
{
	public partial class Station : IActivity
	{
		[System.Serializable]
		public class Settings
		{
			public UnityEngine.LayerMask RayCastLayer;
			/// <summary>
			/// The default reach is 2 units unless the serialized settings override it.
			/// </summary>
			public float                 Distance = 2f;
		}

		private readonly Settings _settings;
		private readonly Helpers.Caster _caster;
		private readonly OpenStation _open;

		private UIStationComponent _current;

		private bool _isCheck;

		public Station(Settings settings, Helpers.Caster caster, OpenStation open)
		{
			_settings = settings;
			_caster = caster;
			_open = open;
		}

		public string Icon { get { return "function_icon_06"; } }

		public int Priority
		{
			get { return 500; }
		}

		public bool IsActual(ScreenState state)
		{
			if (state != ScreenState.Default)
			{
				return false;
			}
			// A miss leaves _current null, and both IsActual and Check then report false.
			_current = _caster.Cast<UIStationComponent>(_settings.Distance, _settings.RayCastLayer);
			_isCheck = _current != null;
			return _isCheck;
		}

		public void Act()
		{
			_open.Fire(_current);
		}

		public bool Check()
		{
			return _isCheck;
		}
	}
}
