using UnityEngine;

namespace Survival.Views
{
	public partial class MapPanView : MonoBehaviour
	{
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
