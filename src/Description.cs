using System;

/// <summary>One entry of DescriptionBase: the localization keys of a description's title and text.</summary>
[Serializable]
public class Description
{
    /// <summary>
    /// Lookup key used by DescriptionBase. AddData replaces any entry that has the same ID.
    /// </summary>
    public string ID;
    public string TitleKey;
    public string TextKey;
}
