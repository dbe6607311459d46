/*
 * Serializable record of one island enemy: its id, type and a hidden unique id.
 */
using System;
using DefaultNamespace.Survival.Ai.Enemy;
using UnityEngine;

namespace DefaultNamespace.Survival.Islands
{
    [Serializable]
    public class Enemy
    {
        public string Uid;
        public TypeManager Type;
        [HideInInspector] public string UniqueUid;
    }
}
