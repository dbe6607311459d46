using System;
using UnityEngine;

namespace DefaultNamespace.Survival.Ai.Enemy.Interfaces
{
    /// <summary>An enemy's movement, driven step by step by its BaseEnemyManager.</summary>
    public interface IEnemyMove : IEnemyAct
    {
        void Idle(params string[] parameters);
        void Move(Vector3 point, float time);
        void MoveToNearObject(float acceleration);
        void MoveToPlayer(float acceleration, Action startAttack = null);
        void StartAnimation(int index, Action endAnimation = null);
    }
}
