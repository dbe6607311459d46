/*
 * Downloadable asset listing drop container models, looked up by uid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Survival.Models
{
    [CreateAssetMenu(menuName = "Survival/DropContainers", fileName = "DropContainers")]
    public partial class DropContainers : DownloadableScriptableObject
    {
        [SerializeField] private List<DropContainerModel> _containers = new List<DropContainerModel>();

        public DropContainerModel Get(string uid)
        {
            // Single throws when no model or more than one model has the uid.
            return _containers.Single(x => x.Uid == uid);
        }

        public override void Clear()
        {
            _containers.Clear();
        }
    }
}
