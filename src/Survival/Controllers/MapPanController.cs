/*
 * Each frame pans the map view from the joystick: pitch drives x, yaw drives z and y stays 0, with
 * the dummy's transform passed as the reference.
 */
using Acme.Joys;
using Survival.Map;
using Survival.Views;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
	public partial class MapPanController : ITickable
	{
		private readonly MapPanView _view;
		private readonly JoysPlayer _player;
		private readonly Dummy _dummy;

		public MapPanController(MapPanView view, JoysPlayerSettings playerSettings, Dummy dummy)
		{
			_view = view;
			_player = playerSettings.Joys;
			_dummy = dummy;
		}

		public bool IsPaused
		{
			get { return false; }
		}

		public void Step()
		{
			_view.Move(new Vector3(_player.Pitch.Value, 0, _player.Yaw.Value), _dummy.transform);
		}

		public void Tick()
		{
			Step();
		}
	}
}
