using UnityEngine;

namespace Survival.Views
{
	public partial class MapPanView : MonoBehaviour
	{
		[SerializeField]
		private float _velocity = 1f;

		[SerializeField]
		private BoxCollider _colider;

		/// <summary>
		/// Scales delta by _velocity. A dummy that leaves the collider bounds is snapped to their
		/// nearest point.
		/// </summary>
		public void Move(Vector3 delta, Transform dummy)
		{
			dummy.Translate(delta * _velocity);
			if (!_colider.bounds.Contains(dummy.position))
			{
				dummy.position = _colider.ClosestPointOnBounds(dummy.position);
			}
		}
	}
}
