/*
 * Serializable tool settings: name, draw and use strings and a mesh object.
 */
using System;

namespace Survival.Models {
    [Serializable]
	public class ToolsSettings {
		public string Name;
		public string Draw;
		public string Use;
		public UnityEngine.GameObject ObjectMesh;
	}
}
