using System.Collections;
using UnityEngine;

namespace Other
{
	/// <summary>Runs coroutines for the scene's plain classes (the hook's throw and pull).</summary>
	public class UnityHelper : MonoBehaviour
	{
		public Coroutine StartRoutine(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void StopRoutine(Coroutine routine)
		{
			StopCoroutine(routine);
		}
	}
}
