namespace InteractableDescription.Enums
{
    /// <summary>The kind of description window (BaseDescription.Type); DescriptionManager keeps one of each.</summary>
    public enum DescriptionType
    {
        Simple,
        Link,
        Quest,
        Item,
        Food
    }

    /// <summary>The kind of object that asks for a description (BaseObjectDescription.Type); it picks the manager.</summary>
    public enum ObjectDescriptionType
    {
        Standart,
        Link,
        Quest,
        Item,
        Food
    }

    /// <summary>Which part of ItemDescriptionView describes an item, after the item's kind.</summary>
    public enum ItemDescriptionType
    {
        Item,
        Food,
        Station,
        Tools
    }
}
