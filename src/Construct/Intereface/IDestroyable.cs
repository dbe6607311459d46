namespace Construct.Intereface
{
    /// <summary>A part of a construction that must know when the builder tears the construction down.</summary>
    public interface IDestroyable
    {
        /// <summary>
        /// Builder.RemoveObject calls this on every implementer in the removed object's children.
        /// It runs before the section leaves the Building and before the object is destroyed.
        /// </summary>
        void OnDestroyed();
    }
}
