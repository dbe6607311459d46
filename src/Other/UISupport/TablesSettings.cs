/*
 * Asset created from the Other/TablesSettings menu that holds a list of table entries, each with a
 * single download flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Other.UISupport
{
    [CreateAssetMenu(menuName = "Other/TablesSettings", fileName = "TablesSettings")]
    public class TablesSettings : ScriptableObjectInstaller<TablesSettings>
    {
        public List<TableSettings> Settings;

        [System.Serializable]
        public class TableSettings
        {
            public bool IsDownload;
        }
    }
}
