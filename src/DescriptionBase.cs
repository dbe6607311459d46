/*
 * Keeps a serialized list of Description entries as a scriptable asset, with lookup by ID, a full
 * clear and a merge. AddData keeps each ID at most once among merged entries by overwriting a
 * match in place, so a later batch wins over an earlier one.
 */
using System.Collections.Generic;
using Survival.Models;
using UnityEngine;

[CreateAssetMenu(fileName = "LinksBase", menuName = "Description/LinksBase")]
public partial class DescriptionBase : DownloadableScriptableObject
{
    [SerializeField] private List<Description> _descriptions = new List<Description>();

    /// <summary>
    /// Linear search by ID. It returns the first match, or the default value when no entry has that
    /// ID.
    /// </summary>
    public Description GetDescription(string id)
    {
        return _descriptions.Find(f => f.ID == id);
    }

    /// <summary>
    ///     Clear all information
    /// </summary>
    public override void Clear()
    {
        _descriptions.Clear();
    }

    public void AddData(IEnumerable<Description> descriptions)
    {
        foreach (var description in descriptions)
        {
            // Two entries with the same ID in one batch end with the last one kept: the first is
            // appended and the second then overwrites it.
            var index = _descriptions.FindIndex(f => f.ID == description.ID);

            if (index != -1)
            {
                _descriptions[index] = description;
            }
            else
            {
                _descriptions.Add(description);
            }
        }
    }
}
