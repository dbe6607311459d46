using System.Collections.Generic;
using Construct.Model;
using UnityEngine;

namespace Survival.Widgets
{
    /// <summary>The look-alikes of constructions that the build preview shows: one a construction, made on first
    /// need, with only its looks: no colliders (the preview is never hit) and no behaviours.</summary>
    public class BuilderPreviewFactory
    {
        private readonly Dictionary<string, GameObject> _previews = new Dictionary<string, GameObject>();

        public GameObject Get(Construction construction)
        {
            if (_previews.TryGetValue(construction.Uid, out var preview) && preview != null)
            {
                return preview;
            }

            preview = Object.Instantiate(construction.Prefab);
            preview.name = construction.Uid + "Preview";
            preview.transform.localScale *= construction.Scale;
            preview.SetActive(false);
            foreach (var collider in preview.GetComponentsInChildren<Collider>(true))
            {
                Object.DestroyImmediate(collider);
            }

            foreach (var behaviour in preview.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Object.DestroyImmediate(behaviour);
            }

            _previews[construction.Uid] = preview;
            return preview;
        }
    }
}
