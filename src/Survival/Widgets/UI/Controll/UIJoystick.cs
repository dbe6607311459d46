using System;
using Acme.Interfaces;
using Acme.Joys;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survival.Widgets.UI.Controll
{
	/// <summary>
	/// The move stick on screen: while listened to, a finger pressed on it and moved writes the player's walking
	/// axes (Sideways from the horizontal offset, Straight from the vertical one, each -1..1 over the radius); they
	/// go back to zero when the finger lifts or the stick stops. OnTouch is told at each touch.
	/// </summary>
	public class UIJoystick : MonoBehaviour, IJoypad, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		[SerializeField] private float _radius = 100f;

		public Action OnTouch;

		private JoysPlayer _player;
		private Vector2 _center;

		public void Listen(JoysPlayer player)
		{
			_player = player;
		}

		public void Unlisten()
		{
			StopMove();
			_player = null;
		}

		public void StopMove()
		{
			if (_player == null)
				return;

			_player.Straight.Value = 0;
			_player.Sideways.Value = 0;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			_center = eventData.position;
			OnTouch?.Invoke();
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (_player == null)
				return;

			var offset = (eventData.position - _center) / _radius;
			_player.Sideways.Value = Mathf.Clamp(offset.x, -1f, 1f);
			_player.Straight.Value = Mathf.Clamp(offset.y, -1f, 1f);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			StopMove();
		}
	}
}
