/*
 * The classes a thing can belong to; None, the default zero, marks no class.
 */
namespace Things.Enums
{
    public enum ThingClass
    {
        None,
        Resource,
        Food,
        Consumable,
        Tools,
        Weapon,
        Build,
        SingleBuild,
        Hat,
        Cape,
        Pants,
        Boots
    }
}
