/*
 * Sets this object's world position to the given point.
 */
using UnityEngine;

namespace Survival.Map
{
    public class Dummy : MonoBehaviour
    {
        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }
    }
}
