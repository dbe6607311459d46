/*
 * A plain holder for one public float value.
 */
using DefaultNamespace.Survival.Ai.Enemy;
using UnityEngine;

namespace DamageSystem {
    public class Damaged {
        public float Value;
    }
}
