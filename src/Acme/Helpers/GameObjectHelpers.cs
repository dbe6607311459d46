/*
 * Extension methods wrap SetActive so callers can write Activate or Deactivate on a GameObject or
 * on any Component; the Component overloads act on the whole game object.
 */
using UnityEngine;

namespace Acme.Helpers
{
    /// <summary>Showing and hiding game objects, and clearing a transform's children.</summary>
    public static class GameObjectHelpers
    {
        public static void Activate(this GameObject gameObject)
        {
            gameObject.SetActive(true);
        }

        public static void Deactivate(this GameObject gameObject)
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// This switches the component's entire game object, including every other component on it,
        /// not just the component itself.
        /// </summary>
        public static void Activate(this Component component)
        {
            component.gameObject.SetActive(true);
        }

        public static void Deactivate(this Component component)
        {
            component.gameObject.SetActive(false);
        }

        public static void DestroyChildren(this Transform transform)
        {
            // Object.Destroy is deferred to the end of the frame, so the loop does not change the
            // child list while it runs, and the children still count until then.
            foreach (Transform child in transform)
                Object.Destroy(child.gameObject);
        }
    }
}
