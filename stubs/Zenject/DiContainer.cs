// Stand-in for Zenject (DiContainer): bindings, resolution, injection and instantiating prefabs the Zenject way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly List<Binding> _bindings = new List<Binding>();
        // Instances kept by AsSingle / AsCached, by Binding.SingletonKey or by binding.
        private readonly Dictionary<object, object> _kept = new Dictionary<object, object>();
        private readonly HashSet<object> _injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<Type, int> _initializableOrders = new Dictionary<Type, int>();
        // Types whose constructor is running, to report circular dependencies and the object graph.
        private readonly List<Type> _constructing = new List<Type>();
        // The project's container: what a scene does not bind is looked up there.
        private readonly DiContainer _parent;

        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
            BindInstance(this);
        }

        // --- binding ---

        private Binding Add(IEnumerable<Type> contracts, Type concrete)
        {
            var binding = new Binding(contracts, concrete);
            _bindings.Add(binding);
            return binding;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() =>
            new ConcreteIdBinderGeneric<TContract>(Add(new[] { typeof(TContract) }, typeof(TContract)));

        /// <summary>One binding for T and all its interfaces: AsSingle gives every contract the same instance.</summary>
        public FromBinderGeneric<T> BindInterfacesAndSelfTo<T>() =>
            new FromBinderGeneric<T>(Add(new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()), typeof(T)));

        public ScopeConditionCopyNonLazyBinder BindInstance<TContract>(TContract instance)
        {
            var binding = Add(new[] { typeof(TContract) }, typeof(TContract));
            binding.Source = Source.Instance;
            binding.Instance = instance;
            return new ScopeConditionCopyNonLazyBinder(binding);
        }

        /// <summary>Binds the factory TFactory (one instance); its Create makes a TValue as the returned binder says
        /// (a new TValue with injection unless told otherwise, e.g. FromComponentInNewPrefab).</summary>
        public FromBinderGeneric<TValue> BindFactory<TValue, TFactory>() where TFactory : Factory<TValue>
        {
            var product = new Binding(new[] { typeof(TValue) }, typeof(TValue));
            var factory = Add(new[] { typeof(TFactory) }, typeof(TFactory));
            factory.Source = Source.Method;
            factory.Scope = Scope.Cached;
            factory.Method = context =>
            {
                var instance = (TFactory)Instantiate(typeof(TFactory));
                instance.Provider = () => (TValue)Get(product, new InjectContext(this, typeof(TValue), objectType: typeof(TFactory)));
                return instance;
            };
            return new FromBinderGeneric<TValue>(product);
        }

        /// <summary>As in Zenject: initializables of type T (or derived) initialize in this order, lower first
        /// (default 0); those of one order keep their binding order.</summary>
        public void BindInitializableExecutionOrder<T>(int order) => _initializableOrders[typeof(T)] = order;

        internal int InitializableOrder(object initializable) =>
            _initializableOrders.Where(p => p.Key.IsInstanceOfType(initializable)).Select(p => p.Value).FirstOrDefault();

        /// <summary>Makes the signal injectable: one instance per container. An undeclared signal can't be resolved.</summary>
        public void DeclareSignal<TSignal>() where TSignal : SignalBase
        {
            var binding = Add(new[] { typeof(TSignal) }, typeof(TSignal));
            binding.Source = Source.Method;
            binding.Scope = Scope.Cached;
            binding.Method = context =>
            {
                var signal = (SignalBase)Instantiate(typeof(TSignal));
                signal.Declared = true;
                return signal;
            };
        }

        // --- resolving ---

        public TContract Resolve<TContract>() => (TContract)Resolve(new InjectContext(this, typeof(TContract)));

        public TContract ResolveId<TContract>(object id) => (TContract)Resolve(new InjectContext(this, typeof(TContract), id));

        /// <summary>Every instance bound to T in this container without an id or condition (empty when none).</summary>
        internal List<T> ResolveAll<T>() =>
            (List<T>)ResolveList(new InjectContext(this, typeof(List<T>), optional: true), false);

        /// <summary>
        /// With withParent false, as ResolveAll passes it, only this container's bindings are
        /// listed, while Zenject's public ResolveAll also takes in the bindings of its parent
        /// containers.
        /// </summary>
        private IList ResolveList(InjectContext context, bool withParent)
        {
            var type = context.MemberType;
            var element = new InjectContext(this, type.GetGenericArguments()[0], context.Id, context.Optional,
                context.ObjectType, context.ObjectInstance, context.MemberName);
            var list = withParent && _parent != null ? _parent.ResolveList(context, true) : (IList)Activator.CreateInstance(type);
            foreach (var binding in _bindings.Where(b => b.Contracts.Contains(element.MemberType) && b.Matches(element)).ToList())
                list.Add(Get(binding, element));
            return list;
        }

        internal object Resolve(InjectContext context)
        {
            var type = context.MemberType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = ResolveList(context, true);
                if (list.Count == 0 && !context.Optional)
                    throw Unresolved(new InjectContext(this, type.GetGenericArguments()[0], context.Id, false, context.ObjectType, context.ObjectInstance, context.MemberName));
                return list;
            }

            var found = _bindings.Where(b => b.Contracts.Contains(type) && b.Matches(context)).ToList();
            // As in Zenject, a binding with a condition (WhenInjectedInto) is more specific than one without.
            if (found.Count > 1) found = found.Where(b => b.InjectedInto != null).ToList();
            if (found.Count == 1) return Get(found[0], context);
            if (found.Count > 1)
                throw new ZenjectException($"Found multiple matches when only one was expected for {context.Describe()}.{Graph()}");
            if (_parent != null) return _parent.Resolve(context);
            if (context.Optional) return null;
            throw Unresolved(context);
        }

        private ZenjectException Unresolved(InjectContext context) =>
            new ZenjectException($"Unable to resolve {context.Describe()}: nothing is bound to it" +
                                 (typeof(SignalBase).IsAssignableFrom(context.MemberType) ? " (declare the signal with Container.DeclareSignal)" : "") +
                                 $".{Graph()}");

        private string Graph() =>
            _constructing.Count == 0 ? "" : " Object graph: " + string.Join(" -> ", _constructing.Select(InjectContext.Name));

        /// <summary>The binding's instance: a kept one, or a new one kept (before its members are injected, so
        /// that field injection may go in circles) when the scope says so.</summary>
        private object Get(Binding binding, InjectContext context)
        {
            object key = null;
            if (binding.Scope != Scope.Transient)
            {
                key = binding.Scope == Scope.Single ? binding.SingletonKey : binding;
                if (_kept.TryGetValue(key, out var kept)) return kept;
            }

            switch (binding.Source)
            {
                case Source.Instance:
                    Keep(key, binding.Instance);
                    InjectOnce(binding.Instance);
                    return binding.Instance;
                case Source.Method:
                case Source.Factory:
                    return Keep(key, binding.Method(context));
                case Source.Hierarchy:
                    var found = SceneManager.GetActiveScene().GetRootGameObjects()
                        .Select(root => root.GetComponentInChildren(binding.Concrete, true)).FirstOrDefault(c => c != null);
                    if (found == null && !context.Optional)
                        throw new ZenjectException($"Unable to resolve {context.Describe()}: no component of type " +
                                                   $"'{InjectContext.Name(binding.Concrete)}' in the scene's hierarchy.{Graph()}");
                    return Keep(key, found);
                case Source.Prefab:
                {
                    var go = CloneInactive(binding.Prefab, binding.Parent, out var active);
                    var component = binding.Concrete == typeof(GameObject) ? (object)go : go.GetComponentInChildren(binding.Concrete, true);
                    if (component == null)
                        throw new ZenjectException($"Unable to resolve {context.Describe()}: the prefab '{binding.Prefab.name}' " +
                                                   $"has no component of type '{InjectContext.Name(binding.Concrete)}'.{Graph()}");
                    Keep(key, component);
                    InjectAndActivate(go, active);
                    return component;
                }
                case Source.NewGameObject:
                {
                    var go = new GameObject(binding.Concrete.Name);
                    go.SetActive(false);
                    if (binding.Parent != null) go.transform.SetParent(binding.Parent, false);
                    var component = go.AddComponent(binding.Concrete);
                    Keep(key, component);
                    InjectAndActivate(go, true);
                    return component;
                }
                default:
                    var instance = Construct(binding.Concrete);
                    Keep(key, instance);
                    Inject(instance);
                    return instance;
            }
        }

        private object Keep(object key, object instance)
        {
            if (key != null) _kept[key] = instance;
            return instance;
        }

        // --- instantiating and injecting ---

        /// <summary>A new object of the type: constructor injection, then fields, properties and [Inject] methods.</summary>
        internal object Instantiate(Type type)
        {
            // Instantiate is internal in this stub, whereas Zenject's DiContainer.Instantiate is
            // public and can be called from installers and game code.
            var instance = Construct(type);
            Inject(instance);
            return instance;
        }

        private object Construct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new ZenjectException($"Unable to instantiate abstract type '{InjectContext.Name(type)}': bind it To<> a concrete type.{Graph()}");
            if (typeof(Component).IsAssignableFrom(type))
                throw new ZenjectException($"Unable to instantiate component '{InjectContext.Name(type)}' with new: bind it " +
                                           $"FromComponentInHierarchy, FromComponentInNewPrefab or FromNewComponentOnNewGameObject.{Graph()}");
            if (_constructing.Contains(type))
                throw new ZenjectException("Circular dependency between constructors: " +
                                           string.Join(" -> ", _constructing.SkipWhile(t => t != type).Append(type).Select(InjectContext.Name)));
            var constructor = InjectInfo.Of(type).Constructor;
            if (constructor == null) return Activator.CreateInstance(type);
            _constructing.Add(type);
            try
            {
                var args = constructor.GetParameters().Select(p => ResolveParameter(p, type, null)).ToArray();
                return Invoke(() => constructor.Invoke(args), type, "constructor");
            }
            finally
            {
                _constructing.RemoveAt(_constructing.Count - 1);
            }
        }

        /// <summary>Injects the object's [Inject] fields, properties and methods (base classes' first).</summary>
        public void Inject(object injectable)
        {
            var type = injectable.GetType();
            var info = InjectInfo.Of(type);
            _injected.Add(injectable);
            foreach (var field in info.Fields)
            {
                var attribute = field.GetCustomAttribute<InjectAttribute>();
                var value = Resolve(new InjectContext(this, field.FieldType, attribute.Id, attribute.Optional, type, injectable, field.Name));
                if (value != null || !attribute.Optional) field.SetValue(injectable, value);
            }
            foreach (var property in info.Properties)
            {
                var attribute = property.GetCustomAttribute<InjectAttribute>();
                var value = Resolve(new InjectContext(this, property.PropertyType, attribute.Id, attribute.Optional, type, injectable, property.Name));
                if (value != null || !attribute.Optional) property.SetValue(injectable, value);
            }
            foreach (var method in info.Methods)
            {
                var args = method.GetParameters().Select(p => ResolveParameter(p, type, injectable)).ToArray();
                Invoke(() => method.Invoke(injectable, args), type, $"method {method.Name}");
            }
        }

        /// <summary>Injects an object unless this container already did (scene objects, bound instances).</summary>
        internal void InjectOnce(object injectable)
        {
            if (injectable != null && !_injected.Contains(injectable)) Inject(injectable);
        }

        /// <summary>Injects every MonoBehaviour on the game object and its children, inactive ones included.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) Inject(behaviour);
        }

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null);

        /// <summary>A copy of the prefab whose MonoBehaviours are injected before their Awake and OnEnable run.</summary>
        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform)
        {
            var go = CloneInactive(prefab, parentTransform, out var active);
            InjectAndActivate(go, active);
            return go;
        }

        private static GameObject CloneInactive(Object prefab, Transform parent, out bool active)
        {
            if (prefab == null) throw new ZenjectException("Unable to instantiate a null prefab.");
            var source = prefab as GameObject ?? ((Component)prefab).gameObject;
            active = source.activeSelf;
            source.SetActive(false);
            var clone = Object.Instantiate(source, parent);
            source.SetActive(active);
            return clone;
        }

        private void InjectAndActivate(GameObject go, bool active)
        {
            InjectGameObject(go);
            go.SetActive(active);
        }

        private object ResolveParameter(ParameterInfo parameter, Type owner, object instance)
        {
            var attribute = parameter.GetCustomAttribute<InjectAttribute>();
            var optional = (attribute?.Optional ?? false) || parameter.HasDefaultValue;
            var value = Resolve(new InjectContext(this, parameter.ParameterType, attribute?.Id, optional, owner, instance, parameter.Name));
            if (value != null) return value;
            if (parameter.HasDefaultValue) return parameter.DefaultValue;
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        private object Invoke(Func<object> call, Type type, string member)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw new ZenjectException($"Error in {member} of '{InjectContext.Name(type)}' while injecting it: {e.InnerException.Message}", e.InnerException);
            }
        }

        // --- context life cycle (used by SceneContext) ---

        /// <summary>Instances given by FromInstance/BindInstance are injected once installing ends, as in Zenject.</summary>
        internal void InjectBoundInstances()
        {
            foreach (var binding in _bindings.ToArray())
                if (binding.Source == Source.Instance) InjectOnce(binding.Instance);
        }

        internal void ResolveNonLazy()
        {
            foreach (var binding in _bindings.ToArray())
                if (binding.NonLazy) Get(binding, new InjectContext(this, binding.Contracts[0], binding.Id));
        }

        /// <summary>What the constructor, fields, properties and methods of a type ask to be injected.</summary>
        private sealed class InjectInfo
        {
            private static readonly Dictionary<Type, InjectInfo> Cache = new Dictionary<Type, InjectInfo>();

            internal ConstructorInfo Constructor;
            internal readonly List<FieldInfo> Fields = new List<FieldInfo>();
            internal readonly List<PropertyInfo> Properties = new List<PropertyInfo>();
            internal readonly List<MethodInfo> Methods = new List<MethodInfo>();

            internal static InjectInfo Of(Type type)
            {
                if (Cache.TryGetValue(type, out var info)) return info;
                info = new InjectInfo();
                var hierarchy = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) hierarchy.Insert(0, t);
                foreach (var t in hierarchy)
                {
                    info.Fields.AddRange(t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute))));
                    info.Properties.AddRange(t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute))));
                    info.Methods.AddRange(t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute))));
                }
                info.Constructor = ChooseConstructor(type);
                return Cache[type] = info;
            }

            /// <summary>The [Inject] constructor, else the only one, else the public one with most parameters.</summary>
            private static ConstructorInfo ChooseConstructor(Type type)
            {
                var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (all.Length == 0) return null;
                var marked = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)));
                if (marked != null) return marked;
                if (all.Length == 1) return all[0];
                var candidates = all.Where(c => c.IsPublic).ToArray();
                if (candidates.Length == 0) candidates = all;
                return candidates.OrderByDescending(c => c.GetParameters().Length).First();
            }
        }
    }
}
