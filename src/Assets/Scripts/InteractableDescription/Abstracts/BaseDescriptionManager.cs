using InteractableDescription.Enums;
using InteractableDescription.Test;
using InteractableDescription.Views;

namespace InteractableDescription.Abstracts
{
    public abstract partial class BaseDescriptionManager
    {
        public abstract ObjectDescriptionType Type { get; }
        public abstract DescriptionType TypeDescription { get; }
    }
}
