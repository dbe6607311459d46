// Stand-in for Zenject: bindings and the fluent binders that installers chain (Bind<T>().To<U>().AsSingle()...).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    internal enum Source { New, Instance, Method, Factory, Hierarchy, Prefab, NewGameObject }

    internal enum Scope { Transient, Single, Cached }

    /// <summary>One binding: the contract types it answers, how it makes its object and how long it keeps it.</summary>
    internal sealed class Binding
    {
        internal readonly List<Type> Contracts;
        internal Type Concrete;
        internal object Id;
        internal Type InjectedInto;
        internal Source Source = Source.New;
        internal Scope Scope = Scope.Transient;
        internal object Instance;
        internal Func<InjectContext, object> Method;
        internal Type FactoryType;
        internal UnityEngine.Object Prefab;
        internal Transform Parent;
        internal bool NonLazy;

        internal Binding(IEnumerable<Type> contracts, Type concrete)
        {
            Contracts = new List<Type>(contracts);
            Concrete = concrete;
        }

        internal bool Matches(InjectContext context) =>
            Equals(Id, context.Id) &&
            (InjectedInto == null || context.ObjectType != null && InjectedInto.IsAssignableFrom(context.ObjectType));

        /// <summary>As in Zenject 5, AsSingle shares one instance among all bindings that make the same
        /// concrete type the same way; instances and methods are kept per binding.</summary>
        internal object SingletonKey
        {
            get
            {
                switch (Source)
                {
                    case Source.New: return (Concrete, (object)null);
                    case Source.Prefab: return (Concrete, (object)Prefab);
                    case Source.NewGameObject: return (Concrete, (object)typeof(GameObject));
                    case Source.Factory: return (Concrete, (object)FactoryType);
                    default: return this;
                }
            }
        }
    }

    public class NonLazyBinder
    {
        internal readonly Binding Binding;

        internal NonLazyBinder(Binding binding) => Binding = binding;

        /// <summary>Resolve this binding when the context starts, even if nothing asks for it.</summary>
        public void NonLazy() => Binding.NonLazy = true;
    }

    public class ConditionCopyNonLazyBinder : NonLazyBinder
    {
        internal ConditionCopyNonLazyBinder(Binding binding) : base(binding) { }

        public NonLazyBinder WhenInjectedInto<T>()
        {
            Binding.InjectedInto = typeof(T);
            return this;
        }
    }

    public class ScopeConditionCopyNonLazyBinder : ConditionCopyNonLazyBinder
    {
        internal ScopeConditionCopyNonLazyBinder(Binding binding) : base(binding) { }

        public ConditionCopyNonLazyBinder AsSingle() => As(Scope.Single);
        public ConditionCopyNonLazyBinder AsCached() => As(Scope.Cached);
        public ConditionCopyNonLazyBinder AsTransient() => As(Scope.Transient);

        private ConditionCopyNonLazyBinder As(Scope scope)
        {
            Binding.Scope = scope;
            return this;
        }
    }

    public class TransformScopeConditionCopyNonLazyBinder : ScopeConditionCopyNonLazyBinder
    {
        internal TransformScopeConditionCopyNonLazyBinder(Binding binding) : base(binding) { }

        /// <summary>New game objects of this binding become children of the given transform.</summary>
        public ScopeConditionCopyNonLazyBinder UnderTransform(Transform parent)
        {
            Binding.Parent = parent;
            return this;
        }
    }

    public class FromBinderGeneric<TContract> : ScopeConditionCopyNonLazyBinder
    {
        internal FromBinderGeneric(Binding binding) : base(binding) { }

        public ScopeConditionCopyNonLazyBinder FromInstance(TContract instance)
        {
            Binding.Source = Source.Instance;
            Binding.Instance = instance;
            return this;
        }

        public ScopeConditionCopyNonLazyBinder FromMethod(Func<InjectContext, TContract> method)
        {
            Binding.Source = Source.Method;
            Binding.Method = context => method(context);
            return this;
        }

        /// <summary>Each time an instance is needed a new TFactory is made (with injection) and asked to Create.</summary>
        public ScopeConditionCopyNonLazyBinder FromFactory<TFactory>() where TFactory : IFactory<TContract>
        {
            Binding.Source = Source.Factory;
            Binding.FactoryType = typeof(TFactory);
            Binding.Method = context => ((TFactory)context.Container.Instantiate(typeof(TFactory))).Create();
            return this;
        }

        /// <summary>The first component of the concrete type in the scene's hierarchy, inactive objects included.</summary>
        public ScopeConditionCopyNonLazyBinder FromComponentInHierarchy()
        {
            Binding.Source = Source.Hierarchy;
            return this;
        }

        /// <summary>A new instance of the prefab, injected, then searched for the concrete component.</summary>
        public TransformScopeConditionCopyNonLazyBinder FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            Binding.Source = Source.Prefab;
            Binding.Prefab = prefab;
            return new TransformScopeConditionCopyNonLazyBinder(Binding);
        }

        /// <summary>A new game object named after the concrete type, holding a new injected component of it.</summary>
        public TransformScopeConditionCopyNonLazyBinder FromNewComponentOnNewGameObject()
        {
            Binding.Source = Source.NewGameObject;
            return new TransformScopeConditionCopyNonLazyBinder(Binding);
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        internal ConcreteIdBinderGeneric(Binding binding) : base(binding) { }

        public ConcreteIdBinderGeneric<TContract> WithId(object id)
        {
            Binding.Id = id;
            return this;
        }

        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            Binding.Concrete = typeof(TConcrete);
            return new FromBinderGeneric<TConcrete>(Binding);
        }
    }
}
