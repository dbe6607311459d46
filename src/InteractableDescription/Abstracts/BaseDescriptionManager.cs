using InteractableDescription.Enums;
using InteractableDescription.Test;
using InteractableDescription.Views;

namespace InteractableDescription.Abstracts
{
    public abstract partial class BaseDescriptionManager
    {
        protected DescriptionBase _db;

        /// <summary>Fills the description with what the object names and shows it beside the object.</summary>
        public abstract void Show(BaseObjectDescription obj, BaseDescription description);

        /// <summary>
        /// Must match a BaseObjectDescription.Type. DescriptionManager needs exactly one manager
        /// per value.
        /// </summary>
        public abstract ObjectDescriptionType Type { get; }
        /// <summary>
        /// Selects which description view DescriptionManager hands to Show.
        /// </summary>
        public abstract DescriptionType TypeDescription { get; }
    }
}
