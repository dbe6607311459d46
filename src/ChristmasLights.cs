/*
 * Animates the texture offset of the first child renderer's material. Start launches Light, which
 * keeps running Switch while the object is active, and each Switch eases toward a new random
 * offset.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class ChristmasLights : MonoBehaviour
{
	private Material _material;
	private Vector2 _offset;

	private void Start()
	{
		_material = this.GetComponentInChildren<Renderer>().material;
		_offset = Vector2.zero;
		StartCoroutine(Light());
	}

	private IEnumerator Switch()
	{
		var offset = new Vector2(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
		for (int current = 0; current < 20; current++)
		{
			// Blend weights run 0, 0.05 … 0.95, so the offset ends near the target but not on it.
			_offset = Vector2.Lerp(_offset, offset, current / (float)20);
			_material.SetTextureOffset("_MainTex", _offset);
			yield return null;	
		}
	}

	private IEnumerator Light()
	{
		while (this.gameObject.activeSelf)
		{
			yield return Switch();
		}
	}

	private void OnDisable()
	{
		StopCoroutine(Light());
	}
}
