// Stand-in for Zenject: the [Inject] attribute, InjectContext, the life-cycle interfaces and ZenjectException.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field |
                    AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        /// <summary>
        /// Zenject's InjectAttribute also has a Source property for choosing the local or parent
        /// containers; this stub has only Id and Optional.
        /// </summary>
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    /// <summary>What is being asked for, and by whom: handed to FromMethod callbacks.</summary>
    public class InjectContext
    {
        /// <summary>
        /// This constructor is internal here, while Zenject's InjectContext has public
        /// constructors, so only this assembly can create one.
        /// </summary>
        internal InjectContext(DiContainer container, Type memberType, object id = null, bool optional = false,
            Type objectType = null, object objectInstance = null, string memberName = null)
        {
            Container = container;
            MemberType = memberType;
            Id = id;
            Optional = optional;
            ObjectType = objectType;
            ObjectInstance = objectInstance;
            MemberName = memberName;
        }

        public DiContainer Container { get; }
        /// <summary>The type asked for.</summary>
        public Type MemberType { get; }
        public object Id { get; }
        public bool Optional { get; }
        /// <summary>The type being injected into (null for a direct Resolve).</summary>
        public Type ObjectType { get; }
        public object ObjectInstance { get; }
        public string MemberName { get; }

        internal string Describe()
        {
            var what = $"'{Name(MemberType)}'" + (Id != null ? $" with Id '{Id}'" : "");
            if (ObjectType == null) return what;
            return $"{what} while injecting into '{Name(ObjectType)}'" + (MemberName != null ? $" ({MemberName})" : "");
        }

        internal static string Name(Type type)
        {
            if (!type.IsGenericType) return type.FullName ?? type.Name;
            var name = type.FullName ?? type.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0) name = name.Substring(0, tick);
            return $"{name}<{string.Join(", ", Array.ConvertAll(type.GetGenericArguments(), Name))}>";
        }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface ILateTickable
    {
        void LateTick();
    }

    public interface ILateDisposable
    {
        void LateDispose();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
        public ZenjectException(string message, Exception innerException) : base(message, innerException) { }
    }
}
