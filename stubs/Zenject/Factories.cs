// Stand-in for Zenject 5 factories: IFactory<T> (for FromFactory) and Factory<T> (for BindFactory).
using System;

namespace Zenject
{
    public interface IFactory<TValue>
    {
        TValue Create();
    }

    /// <summary>Base of the game's factories (class Factory : Factory&lt;View&gt;), bound with Container.BindFactory.</summary>
    public class Factory<TValue> : IFactory<TValue>
    {
        internal Func<TValue> Provider;

        public virtual TValue Create()
        {
            if (Provider == null)
                throw new ZenjectException($"Factory '{InjectContext.Name(GetType())}' was not made by the container: bind it with Container.BindFactory.");
            return Provider();
        }
    }
}
