/*
 * Deactivates its own GameObject whenever OnAnimationDone is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Widgets
{
    public class AnimationDoneDisable : MonoBehaviour
    {
    	public void OnAnimationDone()
    	{
    		gameObject.SetActive(false);
    	}
    }
}
