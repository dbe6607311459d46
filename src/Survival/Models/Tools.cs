/*
 * Serializable tool data: name, draw and use strings, damage, distance, audio clips per state and
 * a mesh object.
 */
using System;
using UnityEngine;

namespace Survival.Models {
    [Serializable]
    public class Tools {
        public string Name;
        public string Draw;
        public string Use;
        public int Damage;
        public int Distance;
        public ToolsAudio[] Clips;
        public GameObject MeshObject;
	}
}
