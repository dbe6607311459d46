/*
 * Serializable save data for one island: type, distance, position, scene name, enemy and container
 * lists, availability and waiting-timer id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DefaultNamespace.Survival.Islands
{
    [Serializable]
    public class IslandModel
    {
        public string id;
        public IslandTypes IslandType;
        public float Distance;
        public Vector3 Position;
        public string SceneForStart;
        public List<Enemy> Enemies;
        public List<DropContainersForIsland> Containers;
        public bool Available;
        /// <summary>
        /// 0 means no waiting timer is pending.
        /// </summary>
        public int TimerId;

        public IslandModel(IslandTypes islandType, float distance, Vector3 position)
        {
            IslandType = islandType;
            Distance = distance;
            Position = position;
            // The scene name is derived from the type at construction; GetMyScene derives it again
            // from the current IslandType.
            SceneForStart = GetScene(islandType);
            Enemies = new List<Enemy>();
            Containers = new List<DropContainersForIsland>();
            Available = false;
        }

        private string GetScene(IslandTypes islandType)
        {
            switch (islandType)
            {
                case IslandTypes.Sandbank: return "Otmel";
                case IslandTypes.Container: return "Container";
                case IslandTypes.FloodedCity: return "CityScene";
            }

            // An unmapped type logs an error and yields an empty scene name.
            Debug.LogError("Не определен тип острова!");
            return string.Empty;
        }

        public string GetMyScene()
        {
            return GetScene(IslandType);
        }

        public void SetAvailable(bool state)
        {
            Available = state;
        }
    }
}
