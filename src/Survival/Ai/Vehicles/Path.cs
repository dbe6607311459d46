/*
 * Holds a list of waypoints and a cursor over it. Initialiaze resets the cursor to 0, and
 * GetNextPoint advances before reading, so the first call returns point 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival.Ai.Vehicles
{
	[System.Serializable]
	public class Path
	{
		public List<Vector3> _points;

		private int _currenWayPoint;

		private bool _endPath;
		
		public void Initialiaze()
		{
			_currenWayPoint = 0;
		}

		public Vector3 GetNextPoint()
		{
			_currenWayPoint++;
			// With 3 points, the first call returns index 1 with the flag false, and the second
			// reaches index 2 and sets it.
			_endPath = _currenWayPoint >= _points.Count - 1;

			return _points[_currenWayPoint];
		}

		public int GetCurrentPoint()
		{
			return _currenWayPoint;
		}

		public bool EndPath()
		{
			return _endPath;
		}

		public Vector3 GetPoint(int index)
		{
			return _points[index];
		}
	}
}
