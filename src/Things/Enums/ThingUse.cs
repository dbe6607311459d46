/*
 * The values stored in Item.Use. None, the first member, is the zero default.
 */
namespace Things.Enums
{
    public enum ThingUse
    {
        None,
        Hammer,
        MetalHammer,
        Hook,
        MetalHook,
        Axe,
        Spear,
        Pickaxe,
        FishingRod
    }
}
