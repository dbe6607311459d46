/*
 * A ScriptableObject base class that holds a serialized spreadsheet downloader string, exposes it
 * read-only, and has an empty virtual Clear.
 */
using UnityEngine;

namespace Survival.Models
{
    public partial class DownloadableScriptableObject : ScriptableObject
    {
        [SerializeField] private string _spreadSheetDownloader;

        #region Properties region
        public string SpreadSheetDownloader
        {
            get => _spreadSheetDownloader;
        }
        #endregion

        #region Public voids
        /// <summary>
        /// The base Clear does nothing. Subclasses can override it.
        /// </summary>
        public virtual void Clear()
        {

        }
        #endregion
    }
}
